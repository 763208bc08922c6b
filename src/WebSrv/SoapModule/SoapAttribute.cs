namespace ZalmeMex.WebSrv.SoapModule
{
    /// <summary>
    /// One attribute of a SOAP element (for example xmlns:soap="..."), as SoapParser.ExtractAttributes
    /// splits it: the name after the prefix, the prefix, and the unquoted value.
    /// </summary>
    public class SoapAttribute
    {
        public string accessorName;
        public string namespaceName;
        public string elementValue;
    }
}
