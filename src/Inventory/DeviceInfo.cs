using ZalmeMex.Features.Inventory;
using System.Xml;
using ZalmeMex.Elements;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Inventory
{
    /// <summary>
    /// Contains index and type info and handle some device informations
    /// </summary>
    public class DeviceInfo
    {
        ////////////////////////////////////////////////////////////////////////
        // Ordered members & Constructors

        /// <summary>
        /// The type of the device (fix)
        /// </summary>
        public virtual string TypePrefix { get; set; }

        /// <summary>
        /// The position index of the device in the network
        /// </summary>
        public uint Index;

        /// <summary>
        /// The index of the parent device (or uint.MaxValue for a root device)
        /// </summary>
        public uint ParentIndex;

        /// <summary>
        /// Empty constructor
        /// </summary>
        public DeviceInfo()
        {}

        /// <summary>
        /// Construct from other instance
        /// </summary>
        public DeviceInfo(DeviceInfo infoToCopy)
        {
            // A null infoToCopy throws NullReferenceException.
            this.TypePrefix = infoToCopy.TypePrefix;
            this.Index = infoToCopy.Index;
            this.ParentIndex = infoToCopy.ParentIndex;
        }

        /// <summary>
        /// Device type specific load function to be overridden
        /// </summary>
        /// <param name="xmlReader">deviceinfo element reader</param>
        /// <returns>true if everything went well</returns>
        public virtual bool LoadSpecificInfoFromXMLNode(XmlReader xmlReader)
        {
            // Base type has nothing specific to read, so it reports success without touching the
            // reader.
            return true;
        }

        /// <summary>
        /// Device type specific save function to be overridden
        /// </summary>
        /// <param name="idev">corresponding device</param>
        /// <param name="xmlWriter">deviceinfo element writer</param>
        /// <returns>true if everything went well</returns>
        public virtual bool SaveSpecificInfoToXMLNode(IDevice idev, XmlWriter xmlWriter)
        {
            // Base type writes nothing and reports success.
            return true;
        }

        ////////////////////////////////////////////////////////////////////////
        // Members of the newer device infos (the Ethernet, RS485 and USB ones): type, serial, path of
        // the linked equipment, and their standard XML attributes

        public bool SpecificInventory = false;

        public ExternalInventoryInfo ExternalInventoryInfo;

        string _serialNbr = "";

        uint _serialNbrAsUint;

        public string EquPath { get; set; }

        /// <summary>
        /// A non-numeric serial keeps its text but sets the numeric form to 0. For example, "A12"
        /// gives 0 and "42" gives 42.
        /// </summary>
        public string Serial
        {
            get
            {
                return _serialNbr;
            }
            set
            {
                _serialNbr = value;
                if (!_serialNbr.TryParseAndWriteUInt(ref _serialNbrAsUint, 0, uint.MaxValue))
                {
                    _serialNbrAsUint = 0;
                }
            }
        }

        public uint SerialNbrAsUint
        {
            get
            {
                return _serialNbrAsUint;
            }
            // Setting the number rewrites the text, so 7 makes Serial "7".
            set
            {
                _serialNbrAsUint = value;
                _serialNbr = _serialNbrAsUint.ToString();
            }
        }

        public string Type { get; set; }

        public string SubType { get; set; }

        public virtual bool LoadSpecificInfoFromXmlNode(XmlReader xmlReader)
        {
            return true;
        }

        /// <summary>
        /// Index is required and must parse to at least 1, so 0 is rejected. The other attributes
        /// may be absent and then stay null. Any exception returns false, but values assigned
        /// before it are kept.
        /// </summary>
        protected bool LoadStdElements(XmlReader xmlReader)
        {
            try
            {
                string index = xmlReader.GetAttribute("index");

                if(string.IsNullOrEmpty(index))
                {
                    return false;
                }

                uint temp = 0;

                if (!index.TryParseAndWriteUInt(ref temp, 1, uint.MaxValue))
                {
                    return false;
                }

                Index = temp;

                EquPath = xmlReader.GetAttribute("equ_path");

                Type = xmlReader.GetAttribute("type");

                SubType = xmlReader.GetAttribute("subtype");

                Serial = xmlReader.GetAttribute("serial");
            }
            catch
            {
                return false;
            }

            return true;
        }

        public virtual bool SaveSpecificInfoToXmlNode(IDevice idev, XmlWriter xmlWriter)
        {
            return true;
        }

        /// <summary>
        /// Index is always written. Optional attributes are written only when non-empty. Status is
        /// written only when a device is given, and LoadStdElements never reads it back.
        /// </summary>
        protected bool SaveStdElements(IDevice idev, XmlWriter xmlwriter)
        {
            xmlwriter.WriteStartAttribute("index");
            xmlwriter.WriteString(Index.ToString());
            xmlwriter.WriteEndAttribute();

            if (!string.IsNullOrEmpty(EquPath))
            {
                AddAttribute(xmlwriter, "equ_path", EquPath);
            }

            if (!string.IsNullOrEmpty(Type))
            {
                AddAttribute(xmlwriter, "type", Type);
            }

            if (!string.IsNullOrEmpty(SubType))
            {
                AddAttribute(xmlwriter, "subtype", SubType);
            }

            if (idev != null)
            {
                AddAttribute(xmlwriter, "status", SomeEnum.DevStatusToString(idev.DevStatus));
            }
        
            if (!string.IsNullOrEmpty(Serial))
            {
                AddAttribute(xmlwriter, "serial", Serial);
            }

            return true;
        }

        /// <summary>
        /// Null parts are left out. Each present part keeps a trailing space, as in
        /// "one_wire_001(path type )".
        /// </summary>
        public virtual string ToStringSummary()
        {
            return Key + "(" + (EquPath == null ? "" : EquPath + " ") + (Type == null ? "" : Type + " ") + (SubType == null ? "" : SubType + " ") + ")";
        }

        ////////////////////////////////////////////////////////////////////////
        // Helper functions

        /// <summary>
        /// returns the lookup key of this device
        /// format: TypePrefix_Index[000]
        /// </summary>
        public string Key
        {
            get
            {
                // "000" sets a minimum of three digits: TypePrefix "RECT" with Index 7 gives
                // "RECT_007", and Index 1234 gives "RECT_1234". A null TypePrefix yields "_007".
                return TypePrefix + "_" + Index.ToString("000");
            }
        }

        ////////////////////////////////////////////////////////////////////////
        // Xml IO Helpers

        /// <summary>
        /// Writes a generic attribute with the given key and value
        /// </summary>
        /// <param name="xmlwriter">writer to write to</param>
        /// <param name="key">key</param>
        /// <param name="value">static value</param>
        public void AddAttribute(XmlWriter xmlwriter,
                                 string key, string value)
        {
            // XmlWriter accepts an attribute only while an element start tag is open, that is,
            // after WriteStartElement and before any content. Otherwise it throws
            // InvalidOperationException.
            xmlwriter.WriteStartAttribute(key);
            xmlwriter.WriteString(value);
            xmlwriter.WriteEndAttribute();
        }

        #region Equal

        /// <summary>
        /// Checks for equality.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>true if they are same, false otherwise.</returns>
        public override bool Equals(object obj)
        {
            // Check for null values and type.
            var p = obj as DeviceInfo;
            // A derived instance is compared on these three base fields only, so subclass data
            // never affects equality.
            if (p == null) return false;

            // Check for equality on relevant properties
            if (this.TypePrefix != p.TypePrefix) return false;
            if (this.Index != p.Index) return false;
            if (this.ParentIndex != p.ParentIndex) return false;
            return true;
        }

        /// <summary>
        /// Checks for equality.
        /// </summary>
        /// <param name="left">Left side object.</param>
        /// <param name="right">Right side object.</param>
        /// <returns>true if they are same, false otherwise.</returns>
        public static bool operator ==(DeviceInfo left, DeviceInfo right)
        {
            // Check for same object references, in-particular after ReferenceEquals if null.
            if (object.ReferenceEquals(left, right)) return true;

            // Check for null values.
            if (((object)left == null) || ((object)right == null))
                return false;

            // Both null is handled by ReferenceEquals above. The object casts keep the null checks
            // from calling this operator again.
            return left.Equals(right);
        }

        /// <summary>
        /// Checks for inequality.
        /// </summary>
        /// <param name="left">Left side object.</param>
        /// <param name="right">Right side object.</param>
        /// <returns>true if they differ, false otherwise.</returns>
        public static bool operator !=(DeviceInfo left, DeviceInfo right)
        {
            // Defined through == so the two operators always agree.
            return !(left == right);
        }
        #endregion
    }
}
