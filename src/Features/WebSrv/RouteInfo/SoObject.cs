/*
 * Describes an object parameter for the route schema. After the base writes its own info, each
 * child parameter writes into its own nested dictionary, keyed by its Name under "properties".
 * Names of required children are collected under "required".
 */
using System.Collections.Generic;

namespace ZalmeMex.Features.WebSrv.RouteInfo
{
    public class SoObject : SchemaObject
    {
        private List<SchemaObject> Params;

        public SoObject(string name, string description, List<SchemaObject> listOfParam) : base(name, description, EParamType.Object)
        {
            Params = listOfParam;
        }

		public override void AddSchemaInfo(Dictionary<string, object> dico)
		{
		    base.AddSchemaInfo(dico);

            var listRequired = new List<string>();
            var interalDicoProperties = new Dictionary<string, object>();
		 
            if (Params != null)
            {
                foreach (var p in Params)
                {
                    if (p.Required)
                    {
                        listRequired.Add(p.Name);
                    }
                    var internalDicoProp = new Dictionary<string, object>();
                    p.AddSchemaInfo(internalDicoProp);
                    // Two children with the same Name make Dictionary.Add throw.
                    interalDicoProperties.Add(p.Name,internalDicoProp);
                }
            }

            // Empty collections are left out: with no required children there is no "required"
            // key, and a null or empty list gives no "properties" key either.
            if (listRequired.Count>0)
            {
                dico.Add("required", listRequired);    
            }

            if (interalDicoProperties.Count>0)
            {
                dico.Add("properties",interalDicoProperties);    
            }
		}
    }
}
