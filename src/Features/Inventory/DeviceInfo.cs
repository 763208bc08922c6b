/*
 * Base record for an inventoried device: it holds the index, the equipment path, the type, the
 * subtype and a serial number kept both as a string and as a uint. It builds the device key once,
 * from the subclass's TypePrefix and the index. It reads and writes the standard attributes on an
 * XML element. The specific load and save hooks return true unless a subclass overrides them.
 */
using System.Xml;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;
using ZalmeMex.Elements;
using ZalmeMex.Helpers;

namespace ZalmeMex.Features.Inventory
{
    public abstract class DeviceInfo : CountObject
    {
        #region Constants and Fields

        public bool SpecificInventory = false;

        public ExternalInventoryInfo ExternalInventoryInfo;

        string _serialNbr;

        uint _serialNbrAsUint;

        protected IStrPtr _key;

        #endregion

        #region Constructors and Destructors

        protected DeviceInfo()
        {
            _serialNbr = "";
        }

        #endregion

        #region Public Properties

        public virtual string TypePrefix { get; set; }

        public uint Index { get; set; }

        public string EquPath { get; set; }

        /// <summary>
        /// The setter keeps the numeric form in step: "1234" gives 1234, while non-numeric text
        /// gives 0.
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
            // Also rewrites the string form, so 0 becomes "0" and not an empty string.
            set
            {
                _serialNbrAsUint = value;
                _serialNbr = _serialNbrAsUint.ToString();
            }
        }

        public string Type { get; set; }

        public string SubType { get; set; }

        /// <summary>
        /// Computed once and cached, so later changes to Index or TypePrefix do not change it. The
        /// index is padded to at least three digits: prefix one_wire with Index 7 gives
        /// one_wire_007, and Index 1234 gives one_wire_1234.
        /// </summary>
        public IStrPtr Key
        {
            get
            {
                if (_key == null)
                {
                    _key = InternalStr.New(TypePrefix + "_" + Index.ToString("000"));
                }
                return _key;
            }
        }

        #endregion

        #region Public Methods and Operators

        public virtual bool LoadSpecificInfoFromXmlNode(XmlReader xmlReader)
        {
            return true;
        }

        /// <summary>
        /// The index attribute is required and must parse to a value from 1 upward; if it is
        /// missing or 0, nothing is set and the result is false. Other attributes become null when
        /// absent. Any exception returns false, possibly after Index has been set.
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
        /// Writes the index every time; equ_path, type, subtype and serial only when non-empty, and
        /// status only when a device is given, in that order.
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
        #endregion

        #region Methods

        protected void AddAttribute(XmlWriter xmlwriter, string key, string value)
        {
            xmlwriter.WriteStartAttribute(key);
            xmlwriter.WriteString(value);
            xmlwriter.WriteEndAttribute();
        }

        /// <summary>
        /// Omits missing parts; Key one_wire_001 with path a, type b and no subtype gives
        /// "one_wire_001(a b )".
        /// </summary>
        public virtual string ToStringSummary()
        {
            return Key.Str + "(" + (EquPath == null ? "" : EquPath + " ") + (Type == null ? "" : Type + " ") + (SubType == null ? "" : SubType + " ") + ")";
        }

        #endregion
    }
}
