/*
 * Number schema parameter: passes name, description and number type to base.
 */
namespace ZalmeMex.Features.WebSrv.RouteInfo
{
    public class SoNumber : SchemaObject
    {
        public SoNumber(string name, string description) : base(name, description, EParamType.Number)
        {
        }
    }
}
