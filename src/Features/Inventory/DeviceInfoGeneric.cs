/*
 * Describes a generic inventory device by index, type and serial, and reads and writes it as XML.
 * Saving wraps the standard elements in an element named by the type prefix. Loading hands the
 * reader to the standard-element loader and reports any exception as false instead of letting it
 * propagate.
 */
namespace ZalmeMex.Features.Inventory
{
    using ZalmeMex.Elements;
    using ZalmeMex.Inventory;
    using System;
    using System.Xml;
    using System.Xml.Serialization;

    public class DeviceInfoGeneric : DeviceInfo
    {
        /// <summary>
        /// Also serves as the XML element name on save, through TypePrefix.
        /// </summary>
        public static readonly string Prefix = "device";

        public override string TypePrefix
        {
            get
            {
                return Prefix;
            }
        }

        public DeviceInfoGeneric(UInt32 index, string type, string serial)
        {
            this.Index = index;
            this.Serial = serial;
            this.Type = type;
        }

        public UInt32 SerialAsUint()
        {
            // The initial 0 is what the caller gets if the parse helper leaves the value
            // unwritten.
            UInt32 toret = 0;
            SomeFunctions.TryParseAndWriteUInt(this.Serial, ref toret, 0u, UInt32.MaxValue);
            return toret;
        }

        public DeviceInfoGeneric()
        {
        }

        public override bool SaveSpecificInfoToXmlNode(IDevice idev, XmlWriter xmlwriter)
        {
            xmlwriter.WriteStartElement(this.TypePrefix);
            this.SaveStdElements(idev, xmlwriter);
            xmlwriter.WriteEndElement();
            return true;
        }

        public override bool LoadSpecificInfoFromXmlNode(XmlReader xmlReader)
        {
            try
            {
                return this.LoadStdElements(xmlReader);
            }
            catch
            {
                return false;
            }
        }
    }
}
