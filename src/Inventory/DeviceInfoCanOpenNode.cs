/*
 * Two inventory device-info kinds, a CANopen node and an SNMP device, each store their settings as
 * one XML element named by TypePrefix, read attribute by attribute in LoadSpecificInfoFromXMLNode
 * and written back in SaveSpecificInfoToXMLNode. CANopen info is either LSS-addressed, carrying an
 * LssDeviceInfo whose phase the Phase setter keeps in step, or static, carrying software and
 * serial text. Before saving, CANopen info refreshes those strings from the detected RealNode when
 * one is set. SNMP info turns its Type string into a concrete device object.
 */
using ZalmeMex.Features.Inventory;
using System;
using System.Xml;

using ZalmeMex.Monitoring;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Features.CanOpen.Lss;
using ZalmeMex.Elements;
using ZalmeMex.Devices.Ethernet.Telletia;
using ZalmeMex.SnmpDevices;
using System.Xml.Schema;

namespace ZalmeMex.Inventory
{
	/// <summary>
	/// Inventory entry for one CANopen node; IsLss chooses which identity fields are saved and
	/// which are read back.
	/// </summary>
	public class DeviceInfoCanOpenNode : DeviceInfo
	{
		/// <summary>
		/// Attribute names shared by load and save; renaming one makes previously saved files load
		/// without that value.
		/// </summary>
		private static class COInfoParam
		{ //balise & attribute names
			public const string  Index          = "Index";
			public const string  EquIndex      = "EquIndex";
			public const string  Status      = "Status";
			public const string  Adressing          = "Adressing";
			public const string  DriverId        = "DriverId";
			public const string  NodeId          = "NodeId";
			public const string  VendorId        = "VendorId";
			public const string  ProductCode     = "ProductCode";
			public const string  RevNbr     = "RevNbr";
			public const string  SerialNbr       = "SerialNbr";
			public const string Phase            = "Phase";
			public const string SoftwareCode  = "SoftwareCode";

			public const string LSS      = "LSS";
			public const string STATIC = "STATIC";
		}

		/// <summary>
		/// Hides the base Prefix; every constructor copies it into TypePrefix, which becomes the
		/// element name on save.
		/// </summary>
		public static new string Prefix = "Can"; //for xml/general balise filtering

		public bool         Emulated    = false;
		public uint         NodeId;
		public uint         DriverId;
		/// <summary>
		/// 0 means unset: save writes an empty attribute and load only parses non-empty text in
		/// 1..uint.MaxValue, so 0 survives a round trip.
		/// </summary>
		public uint         EquIndex;     //paralall equipements grouping

		/// <summary>
		/// Backing field of Phase; GetCopy writes it directly rather than going through the setter.
		/// </summary>
		private uint _phase = 0;
		public bool IsLss;
		/// <summary>
		/// Must be non-null whenever IsLss is true, since save and GetCopy dereference it without a
		/// check.
		/// </summary>
		public LssDeviceInfo LssInfo;
		public string Software;
		public string SerialNbr;

		/// <summary>
		/// The node from wich we copy the infos (in the case of Factory reconfiguration purpose only).
		/// This is a node created from this info with the function this.GetNodeFromDeviceInfo
		/// </summary>
		public CanOpenNode NodeWithInfoToCopy;

		/// <summary>
		/// The actual node that has been detected and created in the program (info should have been updated) 
		/// Not always created (if from xml, will not exist until a can scan is done)
		/// </summary>
		public CanOpenNode RealNode;
		/// <summary>
		/// Leaves IsLss false and LssInfo null, so the info counts as static until loading or
		/// DevDefault says otherwise.
		/// </summary>
		public DeviceInfoCanOpenNode()
		{
			Software = "";
			SerialNbr = "";
			this.TypePrefix = Prefix;
		}

		/// <summary>
		/// The information of an emulated node: a static CANopen node (no LSS) on the emulated
		/// node's CAN driver and node id.
		/// </summary>
		public static DeviceInfoCanOpenNode IxdefenDefaultEmulated(ZalmeMex.Features.Emulation.Nodes.EmulatedNode en)
		{
			// Phase and EquIndex stay 0, and Software and SerialNbr stay empty from the default
			// constructor.
			return new DeviceInfoCanOpenNode()
			{
				NodeId = en.NodeID,
				DriverId = en.CANDriverID,
				IsLss = false,
				Emulated = true,
			};
		}

		/// <summary>
		/// The intermediate node is bound to this info; only the object returned by
		/// GetNodeExtensionFullObject is handed back.
		/// </summary>
		public CanOpenNode GetNodeFromDeviceInfo(CompasGlobals compasGlobals)
		{
			CanOpenNode createdNode = new CanOpenNode(compasGlobals, null, this);
			CanOpenNode fullNode = createdNode.GetNodeExtensionFullObject(null);
			return fullNode;
		}

		/// <summary>
		/// Create new DeviceInfoCanOpenNode from lssInfo field.
		/// </summary>
		public DeviceInfoCanOpenNode(LssDeviceInfo lssInfo)
			: base()
		{
			Software = "";
			SerialNbr = "";
			this.TypePrefix = Prefix;
			IsLss = true;
			LssInfo = lssInfo;
			NodeId = (uint)lssInfo.NodeId;
			// LssInfo is assigned first so the Phase setter also writes the value back into it.
			Phase = lssInfo.Phase;
		}

		public override bool LoadSpecificInfoFromXMLNode(XmlReader xmlReader)
		{
			try
			{
				// Index is the only mandatory attribute: if it is missing, empty or rejected by
				// the parse, the whole load fails.
				string strIndex = xmlReader.GetAttribute(COInfoParam.Index);
				if (string.IsNullOrEmpty(strIndex)) return false;
				if (!SomeFunctions.TryParseAndWriteUInt(strIndex, ref this.Index, 1, uint.MaxValue)) return false;

				// Optional; the parse result is ignored, so bad text leaves EquIndex at its
				// previous value.
				string strEquIndex = xmlReader.GetAttribute(COInfoParam.EquIndex);
				if (!string.IsNullOrEmpty(strEquIndex))
					SomeFunctions.TryParseAndWriteUInt(strEquIndex, ref this.EquIndex, 1, uint.MaxValue);

				string adressing = xmlReader.GetAttribute(COInfoParam.Adressing);
				string strDriverId = xmlReader.GetAttribute(COInfoParam.DriverId);
				string strNodeId = xmlReader.GetAttribute(COInfoParam.NodeId);
				string strVendorId = xmlReader.GetAttribute(COInfoParam.VendorId);
				string strProductCode = xmlReader.GetAttribute(COInfoParam.ProductCode);
				string strRevNbr = xmlReader.GetAttribute(COInfoParam.RevNbr);
				string strSerialNbr = xmlReader.GetAttribute(COInfoParam.SerialNbr);
				string strPhase = xmlReader.GetAttribute(COInfoParam.Phase);
				string strSoftwareCode = xmlReader.GetAttribute(COInfoParam.SoftwareCode);
				


				// DriverId accepts 0, while NodeId is limited to 1..127; a failed parse keeps the
				// existing value.
				if (!string.IsNullOrEmpty(strDriverId))
					SomeFunctions.TryParseAndWriteUInt(strDriverId, ref this.DriverId, 0, uint.MaxValue);
				if (!string.IsNullOrEmpty(strNodeId))
					SomeFunctions.TryParseAndWriteUInt(strNodeId, ref this.NodeId, 1, 127);

				// Parsed into a local and assigned only on success, so bad text keeps the current
				// phase; the value also feeds the LssDeviceInfo built below.
				uint phase = 0;
				if (!string.IsNullOrEmpty(strPhase) && SomeFunctions.TryParseAndWriteUInt(strPhase, ref phase, 0, uint.MaxValue))
					this.Phase = phase;

				// Exact, case-sensitive comparison; any other or missing Adressing skips both
				// branches and the load still succeeds with the addressing fields unchanged.
				if (adressing == COInfoParam.LSS)
				{
					// Each identity value starts at 0 and is replaced only when its parse
					// succeeds; the results are not checked.
					uint VendorId = 0;
					SomeFunctions.TryParseAndWriteUInt(strVendorId, ref VendorId, 0, uint.MaxValue);
					uint ProductCode = 0;
					SomeFunctions.TryParseAndWriteUInt(strProductCode, ref ProductCode, 0, uint.MaxValue);
					uint RevNbr = 0;
					SomeFunctions.TryParseAndWriteUInt(strRevNbr, ref RevNbr, 0, uint.MaxValue);
					uint SerialNbr  = 0;
					SomeFunctions.TryParseAndWriteUInt(strSerialNbr, ref SerialNbr, 0, uint.MaxValue);
					this.IsLss = true;
					// DriverId and NodeId are cast to byte, so a DriverId of 300 becomes 44; a
					// NodeId within 1..127 fits unchanged.
					this.LssInfo = new LssDeviceInfo((byte) DriverId, VendorId, ProductCode, RevNbr, SerialNbr, (byte) NodeId, Phase);
				}
				else if (adressing == COInfoParam.STATIC)
				{
					// The raw attribute strings are kept, so they are null when the attributes are
					// absent.
					this.SerialNbr = strSerialNbr;
					this.Software = strSoftwareCode;
				}
				// Any exception makes the load return false, but fields assigned before the
				// failure keep their new values.
				return true;
			} 
			catch { return false; }
		}

		public override bool SaveSpecificInfoToXMLNode(IDevice idev, XmlWriter xmlwriter)
		{
			// Pulls Software and SerialNbr from the detected node first, so the static attributes
			// reflect the real device.
			this.CopyInfoFromRealNode();
			xmlwriter.WriteStartElement(TypePrefix);

			xmlwriter.WriteStartAttribute(COInfoParam.Index);
			xmlwriter.WriteString(Index.ToString());
			xmlwriter.WriteEndAttribute();

			if (EquIndex != 0)
				this.AddAttribute(xmlwriter, COInfoParam.EquIndex, EquIndex.ToString()); 
			else
				this.AddAttribute(xmlwriter, COInfoParam.EquIndex, "");

			// Status is written for information only; loading never reads it back.
			this.AddAttribute(xmlwriter, COInfoParam.Status, SomeEnum.DevStatusToString(idev.DevStatus));

			if (IsLss)
			{
				// The LSS branch takes DriverId from LssInfo rather than the DriverId field, and
				// writes no software code.
				this.AddAttribute(xmlwriter, COInfoParam.Adressing, COInfoParam.LSS);
				this.AddAttribute(xmlwriter, COInfoParam.DriverId, this.LssInfo.DriverId.ToString());
				this.AddAttribute(xmlwriter, COInfoParam.NodeId, this.NodeId.ToString());
				this.AddAttribute(xmlwriter, COInfoParam.VendorId, this.LssInfo.VendorId.ToString());
				this.AddAttribute(xmlwriter, COInfoParam.ProductCode, this.LssInfo.ProductId.ToString());
				this.AddAttribute(xmlwriter, COInfoParam.RevNbr, this.LssInfo.RevisionNumber.ToString());
				this.AddAttribute(xmlwriter, COInfoParam.SerialNbr, this.LssInfo.SerialNumber.ToString());
			}
			else
			{
				this.AddAttribute(xmlwriter, COInfoParam.Adressing, COInfoParam.STATIC);
				this.AddAttribute(xmlwriter, COInfoParam.DriverId, DriverId.ToString());
				this.AddAttribute(xmlwriter, COInfoParam.NodeId, this.NodeId.ToString());
				this.AddAttribute(xmlwriter, COInfoParam.SoftwareCode, this.Software);
				this.AddAttribute(xmlwriter, COInfoParam.SerialNbr, this.SerialNbr);
			}

			// Omitted when 0, which matches the default load uses when the attribute is absent.
			if (Phase != 0)
				this.AddAttribute(xmlwriter, COInfoParam.Phase, this.Phase.ToString());

			xmlwriter.WriteEndElement();
			
			return true;
		}

		/// <summary>
		/// DriverId is still 0 on a fresh object, so the LSS info gets driver 0, zero identity
		/// values and nodeid truncated to a byte.
		/// </summary>
		public static DeviceInfoCanOpenNode DevDefault(uint nodeid, bool IsLss)
		{
			DeviceInfoCanOpenNode res = new DeviceInfoCanOpenNode();
			res.NodeId = nodeid;
			res.IsLss = IsLss;
			if (IsLss) res.LssInfo = new LssDeviceInfo((byte) res.DriverId, 0, 0, 0, 0, (byte) nodeid, res.Phase);
			return res;
		}

		/// <summary>
		/// Does nothing while no node has been detected.
		/// </summary>
		public void CopyInfoFromRealNode()
		{
			if (this.RealNode != null)
			{
				this.Software = this.RealNode.SwInfo;
				this.SerialNbr = this.RealNode.SerialNumber;
			}
		}
		
		/// <summary>
		/// NodeWithInfoToCopy and RealNode are not carried over, so a copy will not refresh its
		/// strings from a detected node on save.
		/// </summary>
		public DeviceInfoCanOpenNode GetCopy()
		{
			DeviceInfoCanOpenNode res = new DeviceInfoCanOpenNode();
			res.Emulated   = this.Emulated   ;
			res.NodeId     = this.NodeId     ;
			res.DriverId   = this.DriverId   ;
			res.EquIndex   = this.EquIndex   ;
			// Set on the field because the copy's LssInfo is created only afterwards, from the
			// source's LssInfo phase.
			res._phase     = this._phase     ;
			res.IsLss      = this.IsLss      ;
			res.SerialNbr = this.SerialNbr;
			res.Software  = this.Software;
			res.Index = this.Index;

			if (IsLss)
			{
				// A new LssDeviceInfo, so changing the copy's Phase never reaches the original's
				// LSS info.
				res.LssInfo = new LssDeviceInfo(
					this.LssInfo.DriverId,
					this.LssInfo.VendorId,
					this.LssInfo.ProductId,
					this.LssInfo.RevisionNumber,
					this.LssInfo.SerialNumber,
					this.LssInfo.NodeId,
					this.LssInfo.Phase);
			}

			return res;
		}

		public static DeviceInfoCanOpenNode DevDefault(uint nodeid)
		{
			return DevDefault(nodeid, false);
		}

		/// <summary>
		/// Default device info used when adding IXDEFEN can node
		/// </summary>
		public static DeviceInfoCanOpenNode IXDEFENDefaultEmulated(uint nodeid)
		{
			// Unlike the overload taking an EmulatedNode, DriverId stays 0 here.
			DeviceInfoCanOpenNode res = new DeviceInfoCanOpenNode();
			res.NodeId = nodeid;
			res.IsLss = false;
			res.Emulated = true; //yeah, not that nice
			return res;
		}

		/// <summary>
		/// The setter mirrors into LssInfo only if it already exists; assigning LssInfo later does
		/// not pick up this value.
		/// </summary>
		public uint Phase
		{
			get { return this._phase; }
			set { this._phase = value; if(this.LssInfo != null) this.LssInfo.Phase = value; }
		}
	}

	/// <summary>
	/// Inventory entry for an SNMP-polled device, saved under the Snmp element.
	/// </summary>
	public class DeviceInfoSNMP : DeviceInfo
	{
		private static class SnmpInfoParam
		{ //balise & attribute names
			public const string  Index          = "Index";
			public const string  EquIndex        = "EquIndex";
			public const string  IpAddress       = "IpAddress";
			public const string  Port            = "Port";
			public const string  ReadCommunity   = "ReadCommunity";
			public const string  Type            = "Type";
			public const string  SubType         = "SubType";
			public const string  Status          = "Status";
		}

		/// <summary>
		/// Hides the base Prefix; copied into TypePrefix by both constructors.
		/// </summary>
		public static new string Prefix = "Snmp"; //for xml/general balise filtering

		public string IpAddress;
		public uint        Port;
		public string  ReadCommunity;
		public string Type;
		public string SubType;

		public uint EquIndex;

		/// <summary>
		/// 161 is the standard SNMP port and is kept when a loaded file has no Port attribute.
		/// </summary>
		public DeviceInfoSNMP()
		{
			IpAddress   = "";
			Port        = 161;
			ReadCommunity     = "";
			this.TypePrefix = Prefix;
		}

		/// <summary>
		/// The defaults are overwritten straight away, so null arguments end up stored as null;
		/// EquIndex stays 0.
		/// </summary>
		public DeviceInfoSNMP(uint index, string ip, uint port, string type, string subtype, string readCommunity)
		{
			IpAddress = "";
			Port = 161;
			ReadCommunity = "";

			this.Index = index;
			this.IpAddress = ip;
			this.Port = port;
			this.Type = type;
			this.SubType = subtype;
			this.ReadCommunity = readCommunity;
			this.TypePrefix = Prefix;
		}

		public override bool LoadSpecificInfoFromXMLNode(XmlReader xmlReader)
		{
			try
			{
				// --- Common Mandatory info
				string strIndex      = xmlReader.GetAttribute(SnmpInfoParam.Index);
				// Missing, empty or rejected Index fails the load, as for CANopen info.
				if (string.IsNullOrEmpty(strIndex)) return false;
				if (!SomeFunctions.TryParseAndWriteUInt(strIndex, ref this.Index, 1, uint.MaxValue)) return false;

				string strEquIndex   = xmlReader.GetAttribute(SnmpInfoParam.EquIndex);
				if (!string.IsNullOrEmpty(strEquIndex))
					SomeFunctions.TryParseAndWriteUInt(strEquIndex, ref this.EquIndex, 1, uint.MaxValue);

				// --- Specific Mandatory info (snmp only
				this.IpAddress = xmlReader.GetAttribute(SnmpInfoParam.IpAddress);
				// Optional and limited to 1..65535; a bad or missing value keeps the current port.
				string strPort      = xmlReader.GetAttribute(SnmpInfoParam.Port);
				if (!string.IsNullOrEmpty(strPort))
					SomeFunctions.TryParseAndWriteUInt(strPort, ref this.Port, 1, 65535);

				// Stored raw, so this, IpAddress, Type and SubType become null when their
				// attributes are absent.
				this.ReadCommunity = xmlReader.GetAttribute(SnmpInfoParam.ReadCommunity);

				this.Type = xmlReader.GetAttribute(SnmpInfoParam.Type);

				this.SubType = xmlReader.GetAttribute(SnmpInfoParam.SubType);

				return true;
			}
			catch
			{
				return false;
			}
		}

		public override bool SaveSpecificInfoToXMLNode(IDevice idev, XmlWriter xmlwriter)
		{
			xmlwriter.WriteStartElement(TypePrefix);

			xmlwriter.WriteStartAttribute(SnmpInfoParam.Index);
			xmlwriter.WriteString(Index.ToString());
			xmlwriter.WriteEndAttribute();

			// 0 is written as an empty attribute, which load skips, keeping EquIndex at 0.
			if (EquIndex != 0)
				this.AddAttribute(xmlwriter, SnmpInfoParam.EquIndex, EquIndex.ToString());
			else
				this.AddAttribute(xmlwriter, SnmpInfoParam.EquIndex, "");

			this.AddAttribute(xmlwriter, SnmpInfoParam.IpAddress, this.IpAddress);
			// An empty format string gives the same general format as ToString().
			this.AddAttribute(xmlwriter, SnmpInfoParam.Port, this.Port.ToString(""));
			this.AddAttribute(xmlwriter, SnmpInfoParam.ReadCommunity, this.ReadCommunity);
			this.AddAttribute(xmlwriter, SnmpInfoParam.Type, this.Type);
			this.AddAttribute(xmlwriter, SnmpInfoParam.SubType, this.SubType);
			// Written for information only; load does not read Status.
			this.AddAttribute(xmlwriter, SnmpInfoParam.Status, SomeEnum.DevStatusToString(idev.DevStatus));

			xmlwriter.WriteEndElement();

			return true;
		}

		public SnmpDevice GetCorrespondingDevice(CompasGlobals compasMonitoringGlobals)
		{
			// Exact, case-sensitive match on Type.
			if (Type == "CXC_DC")
				return new SnmpDeviceCXCForDCSystem(compasMonitoringGlobals, this);
			if (Type == "CXC_SITE")
				return new SnmpDeviceCxcForSite(compasMonitoringGlobals, this);
			if (Type == "CXC_INVERTER")
				return new SnmpDeviceCXCForInverterSystem(compasMonitoringGlobals, this);
			if (Type == "GENERIC")
				return new GenericSnmpDevice(compasMonitoringGlobals, this);

			// An unknown or null Type yields null, so callers must check the result.
			return null;
		}

	}
}
