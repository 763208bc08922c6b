using System;
using System.Globalization;
using System.Security;
using System.Text;

namespace ZalmeMex.WebSrv.SoapModule
{
    /// <summary>
    /// Writes the value returned by a web method as the body of the answer: a SOAP envelope for a
    /// SOAP request, or the bare XML value for an HTTP GET or POST request.
    /// </summary>
    public class SoapResponse
    {
        public const string ServiceNamespace = "http://tempuri.org/";

        /// <summary>
        /// Answer to a SOAP request: the value in methodNameResult inside methodNameResponse.
        /// </summary>
        public static string GenerateSoapWebServiceResponse(object result, string methodName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            sb.Append("<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"" +
                      " xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"" +
                      " xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">");
            sb.Append("<soap:Body>");
            sb.Append("<" + methodName + "Response xmlns=\"" + ServiceNamespace + "\">");
            AppendValue(sb, methodName + "Result", "", result);
            sb.Append("</" + methodName + "Response>");
            sb.Append("</soap:Body>");
            sb.Append("</soap:Envelope>");
            return sb.ToString();
        }

        /// <summary>
        /// Answer to an HTTP GET or POST request: the value in an element named after its type.
        /// </summary>
        public static string GenerateHttpWebServiceResponse(object result)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            AppendValue(sb, XmlTypeName(result == null ? typeof(string) : result.GetType()), " xmlns=\"" + ServiceNamespace + "\"", result);
            return sb.ToString();
        }

        /// <summary>
        /// The element name the web services give a type: string, int, ... or ArrayOfX for an array.
        /// </summary>
        public static string XmlTypeName(Type aType)
        {
            if (aType.IsArray)
            {
                string itemName = XmlTypeName(aType.GetElementType());
                return "ArrayOf" + char.ToUpper(itemName[0], CultureInfo.InvariantCulture) + itemName.Substring(1);
            }
            switch (Type.GetTypeCode(aType))
            {
                case TypeCode.String: return "string";
                case TypeCode.Int32: return "int";
                case TypeCode.Int16: return "short";
                case TypeCode.Int64: return "long";
                case TypeCode.UInt32: return "unsignedInt";
                case TypeCode.UInt16: return "unsignedShort";
                case TypeCode.UInt64: return "unsignedLong";
                case TypeCode.Byte: return "unsignedByte";
                case TypeCode.Boolean: return "boolean";
                case TypeCode.Single: return "float";
                case TypeCode.Double: return "double";
                case TypeCode.Decimal: return "decimal";
                case TypeCode.DateTime: return "dateTime";
                default: return aType.Name;
            }
        }

        private static void AppendValue(StringBuilder sb, string elementName, string attributes, object value)
        {
            if (value == null)
            {
                sb.Append("<" + elementName + attributes + " />");
                return;
            }
            sb.Append("<" + elementName + attributes + ">");
            Array array = value as Array;
            if (array != null)
            {
                string itemName = XmlTypeName(value.GetType().GetElementType());
                foreach (object item in array)
                {
                    AppendValue(sb, itemName, "", item);
                }
            }
            else
            {
                sb.Append(SecurityElement.Escape(ValueToString(value)));
            }
            sb.Append("</" + elementName + ">");
        }

        private static string ValueToString(object value)
        {
            if (value is bool)
            {
                return ((bool)value) ? "true" : "false";
            }
            if (value is DateTime)
            {
                return ((DateTime)value).ToString("s", CultureInfo.InvariantCulture);
            }
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(null, CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }
    }
}
