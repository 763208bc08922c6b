/*
 * String schema parameter: passes name, description and string type to base.
 */
namespace ZalmeMex.Features.WebSrv.RouteInfo
{
    public class SoString : SchemaObject
    {
        public SoString(string name, string description) : base(name, description, EParamType.String)
        {
        }
    }
}
