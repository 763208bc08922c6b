/*
 * Holds an Id and a Path. These names match the keys that SvgTextArea writes into its post data.
 */
namespace ZalmeMex.WebSrv.Content.json.Vars
{
    internal class JsonPostRequest
    {
        #region Public Fields

        public string Id = "";
        public string Path = "";

        #endregion Public Fields
    }
}
