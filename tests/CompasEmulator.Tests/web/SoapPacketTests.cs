/*
 * Checks that SoapPacketExtractor.ProcessSoapPacket pulls the method name and the parameter names
 * and values out of a SOAP envelope's body. Both cases carry a SetValue call with a path and a
 * value. So the expected method and names stay fixed, and only the expected path differs.
 */
using Xunit;
using ZalmeMex.WebSrv.SoapModule;

namespace CompasEmulator.Tests
{
    public class SoapPacketTests
    {
        /// <summary>
        /// Each InlineData gives an envelope and the path it must yield; the self-closing &lt;path
        /// /&gt; must give an empty string, not null.
        /// </summary>
        [Theory]
        // Spread over lines, with a value in each parameter.
        [InlineData("<soap:Envelope xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
                    "xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\">\r\n" +
                    "  <soap:Body>\r\n" +
                    "    <SetValue xmlns=\"http://tempuri.org/\"><path>site/config/3</path><value>12</value></SetValue>\r\n" +
                    "  </soap:Body>\r\n" +
                    "</soap:Envelope>", "site/config/3")]
        // After an XML declaration, with an empty parameter.
        [InlineData("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n" +
                    "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                    "<SetValue xmlns=\"http://tempuri.org/\"><path /><value>12</value></SetValue>" +
                    "</soap:Body></soap:Envelope>", "")]
        public void SoapEnvelopeGivesTheMethodAndItsParameters(string envelope, string path)
        {
            string method;
            string[] names;
            string[] values;
            // Names and values come back index-aligned in document order, which the array
            // comparisons below rely on.
            new SoapPacketExtractor().ProcessSoapPacket(envelope, out method, out names, out values);

            Assert.Equal("SetValue", method);
            Assert.Equal(new[] { "path", "value" }, names);
            Assert.Equal(new[] { path, "12" }, values);
        }
    }
}
