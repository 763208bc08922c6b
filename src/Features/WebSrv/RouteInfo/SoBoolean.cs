/*
 * Boolean schema parameter: passes name, description and boolean type to base.
 */
namespace ZalmeMex.Features.WebSrv.RouteInfo
{
    public class SoBoolean : SchemaObject
    {
        public SoBoolean(string name, string description) : base(name, description, EParamType.Boolean)
        {
        }
    }
}
