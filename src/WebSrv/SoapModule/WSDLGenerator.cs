/*
 * Builds the WSDL for the web service object as one string, from the web methods ClassExtractor
 * returns for it. PrepareData walks the same method list in five passes: schema elements for each
 * request and response, then the In and Out messages, the portType operations, the SOAP
 * document/literal binding and finally the service port. Every pass names an operation through
 * OperationName, so the element, message, operation and soapAction names agree across sections.
 * Types come from SoapResponse.XmlTypeName, the same names the answers use, and the port address
 * is taken from the request that asked for the WSDL.
 */
using System;
using System.Text;

namespace ZalmeMex.WebSrv.SoapModule
{
    /// <summary>
    /// Writes the WSDL of the web service object: one operation per web method that ClassExtractor
    /// finds, with its parameters and result, bound to SOAP at the address that was asked.
    /// </summary>
    public class WSDLGenerator
    {
        /// <summary>
        /// Object whose web methods are described; PrepareData gives it to a fresh ClassExtractor
        /// on each call.
        /// </summary>
        private readonly object _anObject;
        /// <summary>
        /// Request that asked for the WSDL; only its host and path are read, to build the
        /// soap:address.
        /// </summary>
        private readonly HttpProcessorWebRequest _httpReq;

        public WSDLGenerator(object anObject, HttpProcessorWebRequest httpReq)
        {
            _anObject = anObject;
            _httpReq = httpReq;
        }

        /// <summary>
        /// Builds the WSDL document.
        /// </summary>
        /// <returns>The WSDL as text.</returns>
        public string PrepareData()
        {
            ClassExtractor extractor = new ClassExtractor(_anObject);
            ClassExtractor.MethodRep[] methods = extractor.GetWebMethods();
            string serviceName = extractor.WebServiceName;
            string tns = SoapResponse.ServiceNamespace;

            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.Append("<wsdl:definitions xmlns:soap=\"http://schemas.xmlsoap.org/wsdl/soap/\"" +
                      " xmlns:s=\"http://www.w3.org/2001/XMLSchema\"" +
                      " xmlns:tns=\"" + tns + "\"" +
                      " xmlns:wsdl=\"http://schemas.xmlsoap.org/wsdl/\"" +
                      " targetNamespace=\"" + tns + "\">");

            sb.Append("<wsdl:types><s:schema elementFormDefault=\"qualified\" targetNamespace=\"" + tns + "\">");
            // For a method Add(int a, int b) returning int this writes element Add holding a and b
            // of type s:int, and element AddResponse holding AddResult of type s:int.
            foreach (ClassExtractor.MethodRep mr in methods)
            {
                string name = OperationName(mr);
                sb.Append("<s:element name=\"" + name + "\"><s:complexType><s:sequence>");
                // Index i is used both in ArgNames and in GetParameters, so the two must list the
                // same parameters in the same order.
                for (int i = 0; i < mr.ArgNames.Length; i++)
                {
                    sb.Append("<s:element minOccurs=\"0\" maxOccurs=\"1\" name=\"" + mr.ArgNames[i] + "\" type=\"" + SchemaType(mr.MethodObject.GetParameters()[i].ParameterType) + "\" />");
                }
                sb.Append("</s:sequence></s:complexType></s:element>");
                sb.Append("<s:element name=\"" + name + "Response\"><s:complexType><s:sequence>");
                // A void method still gets a Response element, with an empty sequence.
                if (mr.MethodObject.ReturnType != typeof(void))
                {
                    sb.Append("<s:element minOccurs=\"0\" maxOccurs=\"1\" name=\"" + name + "Result\" type=\"" + SchemaType(mr.MethodObject.ReturnType) + "\" />");
                }
                sb.Append("</s:sequence></s:complexType></s:element>");
            }
            sb.Append("</s:schema></wsdl:types>");

            // The messages point at the schema elements through tns:, so the names here must be
            // the ones written in the types pass.
            foreach (ClassExtractor.MethodRep mr in methods)
            {
                string name = OperationName(mr);
                sb.Append("<wsdl:message name=\"" + name + "SoapIn\"><wsdl:part name=\"parameters\" element=\"tns:" + name + "\" /></wsdl:message>");
                sb.Append("<wsdl:message name=\"" + name + "SoapOut\"><wsdl:part name=\"parameters\" element=\"tns:" + name + "Response\" /></wsdl:message>");
            }

            sb.Append("<wsdl:portType name=\"" + serviceName + "Soap\">");
            foreach (ClassExtractor.MethodRep mr in methods)
            {
                string name = OperationName(mr);
                sb.Append("<wsdl:operation name=\"" + name + "\">");
                sb.Append("<wsdl:input message=\"tns:" + name + "SoapIn\" />");
                sb.Append("<wsdl:output message=\"tns:" + name + "SoapOut\" />");
                sb.Append("</wsdl:operation>");
            }
            sb.Append("</wsdl:portType>");

            sb.Append("<wsdl:binding name=\"" + serviceName + "Soap\" type=\"tns:" + serviceName + "Soap\">");
            sb.Append("<soap:binding transport=\"http://schemas.xmlsoap.org/soap/http\" />");
            foreach (ClassExtractor.MethodRep mr in methods)
            {
                string name = OperationName(mr);
                sb.Append("<wsdl:operation name=\"" + name + "\">");
                sb.Append("<soap:operation soapAction=\"" + tns + name + "\" style=\"document\" />");
                sb.Append("<wsdl:input><soap:body use=\"literal\" /></wsdl:input>");
                sb.Append("<wsdl:output><soap:body use=\"literal\" /></wsdl:output>");
                sb.Append("</wsdl:operation>");
            }
            sb.Append("</wsdl:binding>");

            sb.Append("<wsdl:service name=\"" + serviceName + "\">");
            sb.Append("<wsdl:port name=\"" + serviceName + "Soap\" binding=\"tns:" + serviceName + "Soap\">");
            sb.Append("<soap:address location=\"" + ServiceLocation() + "\" />");
            sb.Append("</wsdl:port>");
            sb.Append("</wsdl:service>");
            sb.Append("</wsdl:definitions>");
            return sb.ToString();
        }

        /// <summary>
        /// The MessageName of the web method where it has one, else its name (as SoapDetails
        /// matches them).
        /// </summary>
        private static string OperationName(ClassExtractor.MethodRep mr)
        {
            // A MessageName that is only spaces counts as none, and the method name is used.
            if (mr.MessageName != null && mr.MessageName.Trim() != "")
            {
                return mr.MessageName;
            }
            return mr.Name;
        }

        private static string SchemaType(Type aType)
        {
            // Array types are not XML Schema built-ins, so they take the tns: prefix, for example
            // int[] gives tns:ArrayOfInt; every other type takes s:, including types the switch in
            // XmlTypeName does not list, which keep their CLR name.
            if (aType.IsArray)
            {
                return "tns:" + SoapResponse.XmlTypeName(aType);
            }
            return "s:" + SoapResponse.XmlTypeName(aType);
        }

        private string ServiceLocation()
        {
            string host = _httpReq.MyRequest.Headers.Contains("host") ? (string)_httpReq.MyRequest.Headers["host"] : _httpReq.MyRequest.UrlHost;
            return "http://" + host + _httpReq.MyRequest.UrlAbsolutePathNoParam;
        }
    }
}
