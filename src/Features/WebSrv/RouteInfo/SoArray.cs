/*
 * Describes an array parameter for the route schema: the base writes this parameter's own info,
 * then the element schema writes into a nested dictionary stored under "items".
 */
using System.Collections.Generic;

namespace ZalmeMex.Features.WebSrv.RouteInfo
{
    public class SoArray : SchemaObject
    {
        private SchemaObject SchemaObject;

        public SoArray(string name, string description, SchemaObject so) : base(name, description, EParamType.Array)
        {
            SchemaObject = so;
        }

		public override void AddSchemaInfo(Dictionary<string, object> dico)
		{
		    base.AddSchemaInfo(dico);
            var internalDico = new Dictionary<string, object>();
            SchemaObject.AddSchemaInfo(internalDico);
            dico.Add("items", internalDico);
		}
    }
}
