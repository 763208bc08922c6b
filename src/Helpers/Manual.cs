/*
 * Serves generated XML manuals through the web server. SetUpWebserver registers one virtual file
 * per listed product, all sharing a delegate that hands the requested file name to the globals'
 * Manual.GetXmlmanual. That method looks up a product from the name, builds a sample equipment for
 * it, and writes the product element and equipment nodes into an in-memory UTF-8 document that
 * references a stylesheet.
 */
using System.Text;
using System.Xml;
using System.IO;

using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv;
using ZalmeMex.Models;

namespace ZalmeMex.Helpers
{
    public class Manual
    {
        private readonly CompasGlobals _compasMonitoringGlobals;

        public Manual(CompasGlobals compasMonitoringGlobals)
        {
            _compasMonitoringGlobals = compasMonitoringGlobals;
        }

        public void SetUpWebserver()
        {
            WebServer.MemoryStreamFromInfoDelegate myDelegate = delegate(InfoForResponseGeneration info)
            {
                return _compasMonitoringGlobals.Manual.GetXmlmanual(info.AskedFile);
            };

            foreach (PellaNor product in PellaNors.ListProduct)
            {
                // A product whose NameWithUnderScore is "A_B" is served as "manual_A_B.xml".
                _compasMonitoringGlobals.Webserver.AddVirtualFileMemStream("manual_" + product.NameWithUnderScore + ".xml", myDelegate);
            }
        }

        public MemoryStream GetXmlmanual(string askedfile)
        {
            PellaNor askedProduct = PellaNors.GetProductFromNameContains(askedfile);

            // A name that matches no product gives null instead of a stream.
            if (askedProduct != null)
            {
                // Create equipment
                Equipments.Equipment equipment = askedProduct.GetFakeEquipment();

                MemoryStream memStream = new MemoryStream();
                XmlTextWriter xmlWriter = new XmlTextWriter(memStream, Encoding.UTF8) { Formatting = Formatting.Indented };
                xmlWriter.WriteStartDocument(true);
                xmlWriter.WriteProcessingInstruction("xml-stylesheet", "href=\"manual.xslt\" type=\"text/xsl\"");

                askedProduct.WriteXmlKeepOpenElement(xmlWriter);

                // Write equipment
                equipment.XmlWriterAddNodeInfo("", xmlWriter, 0, true, true, true, true, false, true, true, true, 0, 0, true, false, true, true, null);

                // Closes the product element that WriteXmlKeepOpenElement left open around the
                // equipment nodes.
                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
                xmlWriter.Close();

                return memStream;
            }
            else return null;
        }
    }
}
