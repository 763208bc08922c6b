/*
 * Holds the inventory record that lets a serial link over USB be reopened when the device
 * reconnects. It stores the device path, type and subtype, two extra info strings and a list of
 * nested generic sub-device records. The record is read from and written to XML under an element
 * named by Prefix, "usb", with each sub-device as a child element. Setting LinkedEquExtraInfo also
 * derives EquPath when EquPath is still empty, and ToConfigString renders the record as one text
 * line.
 */
using System.Collections.Generic;
using System.Xml;
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Inventory;

namespace ZalmeMex.Features.Usb
{
    /// <summary>
    /// Info stored in the Inventory to reopen a com port when the serial dial over usb is reconnected
    /// </summary>
    public class DeviceInfoUsb : DeviceInfo
    {
        public string UsbDevPath;

        /// <summary>
        /// Extra infos used by internal features for legacy migration mode
        /// </summary>
        private string _linkedEquExtraInfo;

        public string LinkedEquExtraInfo
        {
            get { return _linkedEquExtraInfo; }
            set
            {
                _linkedEquExtraInfo = value;
                // EquPath is filled only while it is empty, so the first non-empty value wins and
                // later values never overwrite a path that is already set.
                if (!string.IsNullOrEmpty(_linkedEquExtraInfo) && string.IsNullOrEmpty(EquPath))
                {
                    EquPath = DeviceInventory.ConvertShortPathToFullPath(_linkedEquExtraInfo);
                }
            }
        }

        public string SpecificExtraInfo;

        public static string Prefix = "usb";
        public override string TypePrefix
        {
            get { return Prefix; }
        }
        public readonly List<DeviceInfoGeneric> SubDeviceInfos;

        public DeviceInfoUsb()
        {
            UsbDevPath = "";
            SubDeviceInfos=new List<DeviceInfoGeneric>();
        }

        public bool IsTheSame(DeviceInfoEth a)
        {
            if(a==null)
                return false;
            if (UsbDevPath != a.IpAddress)
                return false;
            if (Type != a.Type)
                return false;
            return true;
        }

        /// <summary>
        /// Sets type, subtype and specific info directly; LinkedEquExtraInfo and EquPath are left
        /// unset.
        /// </summary>
        public DeviceInfoUsb(string usbDevPath, string type,  string subtype, string specificExtraInfo)
        {
            UsbDevPath = "";
            SubDeviceInfos = new List<DeviceInfoGeneric>();
            this.UsbDevPath = usbDevPath;
            this.Type = type;
            this.SubType = subtype;
            this.SpecificExtraInfo = specificExtraInfo;
        }

        /// <summary>
        /// Reads the standard elements first, then the two attributes. These are null if absent.
        /// Every descendant element named DeviceInfoGeneric.Prefix is appended to SubDeviceInfos,
        /// so loading twice into one instance duplicates the entries. Any exception returns false,
        /// and whatever was read before it stays loaded.
        /// </summary>
        public override bool LoadSpecificInfoFromXmlNode(XmlReader xmlReader)
        {
            try
            {
                LoadStdElements(xmlReader);
                UsbDevPath = xmlReader.GetAttribute("usb_dev_path");
                SpecificExtraInfo = xmlReader.GetAttribute("specific_info");

                var subTree = xmlReader.ReadSubtree();

                while (subTree.Read())
                {
                    if (subTree.NodeType == XmlNodeType.Element && subTree.Name == DeviceInfoGeneric.Prefix)
                    {
                        var di = new DeviceInfoGeneric();
                        di.LoadSpecificInfoFromXmlNode(subTree);
                        SubDeviceInfos.Add(di);
                    }
                }
                return true;
            }
            catch
            {
                // nothing to do
            }
            return false;
        }

        /// <summary>
        /// specific_info is written only when non-empty, so an empty value comes back as null after
        /// a reload. Sub-devices are nested inside this element and saved with no device, and the
        /// method always returns true.
        /// </summary>
        public override bool SaveSpecificInfoToXmlNode(IDevice idev, XmlWriter xmlwriter)
        {
            xmlwriter.WriteStartElement(TypePrefix);
            SaveStdElements(idev, xmlwriter);
            AddAttribute(xmlwriter, "usb_dev_path", UsbDevPath);
			if(string.IsNullOrEmpty(SpecificExtraInfo)==false)
				AddAttribute(xmlwriter, "specific_info", SpecificExtraInfo);
			
            if (SubDeviceInfos.Count>0)
            {
                foreach (var deviceInfoGeneric in SubDeviceInfos)
                {
                    deviceInfoGeneric.SaveSpecificInfoToXmlNode(null,xmlwriter);
                }
            }
            xmlwriter.WriteEndElement();
            return true;
        }

        /// <summary>
        /// Example: Type "ser", UsbDevPath "/dev/ttyUSB0", LinkedEquExtraInfo "eq1" and
        /// SpecificExtraInfo "9600" give "ser(/dev/ttyUSB0,eq1,9600)". With LinkedEquExtraInfo
        /// empty the specific info is dropped as well, giving "ser(/dev/ttyUSB0)".
        /// </summary>
        public string ToConfigString()
        {
            string extra2 = string.IsNullOrEmpty(SpecificExtraInfo) ? "" : "," + SpecificExtraInfo;
            return Type + "(" + UsbDevPath + (string.IsNullOrEmpty(LinkedEquExtraInfo) ? "" : "," + LinkedEquExtraInfo + extra2)+")";
        }
    }
}
