/*
 * Passes deserialization of a JSON string into type T to jsonCF's JsonConverter.
 */
using ZalmeMex.CustLibs.jsonCF;

namespace ZalmeMex.Helpers
{
    public static class JsonHelper
    {
        public static T Deserialize<T>(string json)
        {
            return JsonConverter.Deserialize<T>(json);
        }
    }
}
