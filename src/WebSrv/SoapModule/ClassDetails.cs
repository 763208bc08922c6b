namespace ZalmeMex.WebSrv.SoapModule
{
    /// <summary>
    /// Names the class that answers the web service requests (SoapDetails.RequestDetails).
    /// </summary>
    public class ClassDetails
    {
        private readonly string _className;

        public ClassDetails(string className)
        {
            _className = className;
        }

        public string ClassName
        {
            get { return _className; }
        }
    }
}
