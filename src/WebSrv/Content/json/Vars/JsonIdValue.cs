/*
 * Holds an Id and a Value as strings that start empty rather than null.
 */
namespace ZalmeMex.WebSrv.Content.json.Vars
{
    internal class JsonIdValue
    {
        #region Public Fields

        public string Id = "";
        public string Value = "";

        #endregion Public Fields
    }
}
