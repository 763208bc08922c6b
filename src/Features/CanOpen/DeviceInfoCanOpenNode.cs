/*
 * Holds how a CANopen node is addressed and identified, and stores that in XML. A node is
 * addressed either statically, by driver id, node id and software and serial text, or by LSS, in
 * which case LssInfo carries vendor, product, revision and serial numbers. Setting
 * AdditionalInformation also updates LssInfo. Factory methods build defaults for real and emulated
 * nodes, and GetCopy duplicates an instance with its own LssInfo. Loading reads the XML attributes
 * back, while saving first refreshes software and serial from the live node and then writes one
 * element named by TypePrefix.
 */
using System.Xml;
using ZalmeMex.Devices.CanOpen;
using ZalmeMex.Elements;
using ZalmeMex.Features.CanOpen.Lss;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Features.CanOpen
{
  public class DeviceInfoCanOpenNode : DeviceInfo
  {
    public bool Emulated;

    /// <summary>
    /// Every constructor assigns this to TypePrefix, so it becomes the element name that
    /// SaveSpecificInfoToXmlNode writes.
    /// </summary>
    public static string Prefix = "can";

    /// <summary>
    /// Backing field; GetCopy sets it directly, which skips the setter's update of LssInfo.
    /// </summary>
    private uint _additionalInformation;
    public byte DriverId;

    public bool IsLss;
    public LssDeviceInfo LssInfo;
    public byte NodeId;
    public string SerialNbr;
    public CanOpenNode NodeWithInfoToCopy;
    public string Software;

    public DeviceInfoCanOpenNode()
    {
      Software = "";
      SerialNbr = "";
      TypePrefix = Prefix;
    }

    public DeviceInfoCanOpenNode(LssDeviceInfo lssInfo)
    {
      Software = "";
      SerialNbr = "";
      TypePrefix = Prefix;
      IsLss = true;
      LssInfo = lssInfo;
      NodeId = lssInfo.NodeId;
      // Goes through the setter after LssInfo is assigned, so the same value is written back into
      // lssInfo.
      AdditionalInformation = lssInfo.AdditionalInformation;
    }

    public uint AdditionalInformation
    {
      get { return _additionalInformation; }
      set
      {
        _additionalInformation = value;
        if (LssInfo != null) LssInfo.AdditionalInformation = value;
      }
    }


    public static DeviceInfoCanOpenNode DevDefault(byte driverId, byte nodeId, bool isLss)
    {
      var ret = new DeviceInfoCanOpenNode {DriverId = driverId, NodeId = nodeId, IsLss = isLss};
      // Vendor, product, revision and serial start at zero, and additional information is still 0
      // at this point.
      if (isLss) ret.LssInfo = new LssDeviceInfo(driverId, 0, 0, 0, 0, nodeId, ret.AdditionalInformation);
      return ret;
    }

    public void CopyInfoFromRealNode(CanOpenNode realNode)
    {
      if (realNode != null)
      {
        // Reads SwInfo and SerialNumber from the node; a null node leaves the stored strings
        // unchanged.
        Software = realNode.SwInfo.ValueString;
        SerialNbr = realNode.SerialNumber.ValueString;
      }
    }

    public DeviceInfoCanOpenNode GetCopy()
    {
      var ret = new DeviceInfoCanOpenNode
      {
        Emulated = Emulated,
        NodeId = NodeId,
        DriverId = DriverId,
        _additionalInformation = _additionalInformation,
        IsLss = IsLss,
        SerialNbr = SerialNbr,
        Software = Software,
        Index = Index
      };
      // A new LssInfo is built so the copy does not share it; LssInfo must be non-null whenever
      // IsLss is true.
      if (IsLss) ret.LssInfo = new LssDeviceInfo(LssInfo.DriverId, LssInfo.VendorId, LssInfo.ProductId,
        LssInfo.RevisionNumber, LssInfo.SerialNumber, LssInfo.NodeId, LssInfo.AdditionalInformation);
      return ret;
    }

    /// <summary>
    /// Emulated nodes are statically addressed and flagged Emulated, and Software and SerialNbr
    /// stay empty.
    /// </summary>
    public static DeviceInfoCanOpenNode IxdefenDefaultEmulated(Emulation.Nodes.EmulatedNode en)
    {
      var ret = new DeviceInfoCanOpenNode { DriverId = en.CANDriverId, NodeId = en.NodeId, IsLss = false, Emulated = true };
      return ret;
    }

    public static DeviceInfoCanOpenNode IxdefenDefaultEmulated(byte canDriverId, byte nodeId)
    {
      var ret = new DeviceInfoCanOpenNode { DriverId = canDriverId, NodeId = nodeId, IsLss = false, Emulated = true };
      return ret;
    }

    public override bool LoadSpecificInfoFromXmlNode(XmlReader xmlReader)
    {
      // Any exception raised while reading makes the method return false instead of propagating.
      try
      {
        LoadStdElements(xmlReader);

        var attrAdressing = xmlReader.GetAttribute("Adressing");
        var attrDriver = xmlReader.GetAttribute("DriverId");
        var attrNode = xmlReader.GetAttribute("NodeId");
        var attrVendor = xmlReader.GetAttribute("VendorId");
        var attrProduct = xmlReader.GetAttribute("ProductCode");
        var attrRev = xmlReader.GetAttribute("RevNbr");
        var attrSerial = xmlReader.GetAttribute("SerialNbr");
        var attrAdditinf = xmlReader.GetAttribute("AdditionalInformation");
        var attrSoftwarecode = xmlReader.GetAttribute("SoftwareCode");

        // Ranges passed to the parser: driver id 0..127 and node id 1..127.
        if (!string.IsNullOrEmpty(attrDriver)) SomeFunctions.TryParseAndWriteUInt8(attrDriver, ref DriverId, 0, 127);
        if (!string.IsNullOrEmpty(attrNode)) SomeFunctions.TryParseAndWriteUInt8(attrNode, ref NodeId, 1, 127);

        uint additInfo = 0;
        // Assigned through the setter only when the attribute is present and parses, and this
        // happens before LssInfo is rebuilt below.
        if ((!string.IsNullOrEmpty(attrAdditinf)) && (SomeFunctions.TryParseAndWriteUInt(attrAdditinf, ref additInfo, 0u, uint.MaxValue)))
          AdditionalInformation = additInfo;

        // The match is exact and case-sensitive; a missing or different Adressing value leaves
        // IsLss and LssInfo as they were.
        if (attrAdressing == "LSS")
        {
          uint vendor = 0;
          SomeFunctions.TryParseAndWriteUInt(attrVendor, ref vendor, 0u, uint.MaxValue);
          uint product = 0;
          SomeFunctions.TryParseAndWriteUInt(attrProduct, ref product, 0u, uint.MaxValue);
          uint rev = 0;
          SomeFunctions.TryParseAndWriteUInt(attrRev, ref rev, 0u, uint.MaxValue);
          uint serial = 0;
          SomeFunctions.TryParseAndWriteUInt(attrSerial, ref serial, 0u, uint.MaxValue);
          IsLss = true;
          // Built after DriverId, NodeId and AdditionalInformation are parsed, so it takes the
          // loaded values.
          LssInfo = new LssDeviceInfo(DriverId, vendor, product, rev, serial, NodeId, AdditionalInformation);
        }
        else if (attrAdressing == "STATIC")
        {
          // GetAttribute returns null for a missing attribute, so these fields can become null.
          SerialNbr = attrSerial;
          Software = attrSoftwarecode;
        }
        return true;
      }
      catch
      {
        return false;
      }
    }

    public override bool SaveSpecificInfoToXmlNode(IDevice idev, XmlWriter xmlwriter)
    {
      // A device that is not a CanOpenNode gives null here, and the stored software and serial are
      // then kept as they are.
      CopyInfoFromRealNode(idev as CanOpenNode);

      xmlwriter.WriteStartElement(TypePrefix);
      SaveStdElements(idev, xmlwriter);
      if (IsLss)
      {
        AddAttribute(xmlwriter, "Adressing", "LSS");
        // In LSS mode the driver id comes from LssInfo, while the node id comes from this object.
        AddAttribute(xmlwriter, "DriverId", LssInfo.DriverId.ToString());
        AddAttribute(xmlwriter, "NodeId", NodeId.ToString());
        AddAttribute(xmlwriter, "VendorId", LssInfo.VendorId.ToString());
        AddAttribute(xmlwriter, "ProductCode", LssInfo.ProductId.ToString());
        AddAttribute(xmlwriter, "RevNbr", LssInfo.RevisionNumber.ToString());
        AddAttribute(xmlwriter, "SerialNbr", LssInfo.SerialNumber.ToString());
      }
      else
      {
        AddAttribute(xmlwriter, "Adressing", "STATIC");
        AddAttribute(xmlwriter, "DriverId", DriverId.ToString());
        AddAttribute(xmlwriter, "NodeId", NodeId.ToString());
        AddAttribute(xmlwriter, "SoftwareCode", Software);
        AddAttribute(xmlwriter, "SerialNbr", SerialNbr);
      }
      // Omitted when zero; loading then leaves AdditionalInformation at its current value.
      if (AdditionalInformation != 0) AddAttribute(xmlwriter, "AdditionalInformation", AdditionalInformation.ToString());
      xmlwriter.WriteEndElement();
      return true;
    }
  }
}
