/*
 * Describes one CAN bus device for the device inventory and converts it to and from XML. The
 * static factories and the two constructors set Protocol and Assignment. When Assignment is LSS,
 * they attach an LssDeviceInfo that holds the LSS identity. The CustomId setter copies its value
 * into LssInfo.AdditionalInformation whenever LssInfo exists, so the order in which these two are
 * set matters. LoadSpecificInfoFromXmlNode and SaveSpecificInfoToXmlNode use the same attribute
 * names, and which of those names appear depends on Protocol and Assignment.
 */
using System ;
using System . Collections . Generic ;
using System . Linq ;
using System . Text ;
using ZalmeMex . Features . Inventory ;
using ZalmeMex . Entry ;
using ZalmeMex . Elements ;
using ZalmeMex . Features . Strings ;
using System . Xml ;
using System . Xml . Schema ;
using ZalmeMex . Features . CanOpen . Lss ;
using ZalmeMex . Features . Emulation . Nodes ;
using ZalmeMex . Features . CanOpen ;
namespace ZalmeMex . Features . CanBus
{
	public class DeviceInfoCanNode : DeviceInfo
	{

		#region DevDefault
		public static DeviceInfoCanNode DevDefault ( byte driverId , byte nodeId , EAssignment assignment )
		{
			DeviceInfoCanNode dnode = new DeviceInfoCanNode ( )
			{
				Protocol = EProtocol . CANopen ,
				DriverId = driverId ,
				NodeId = nodeId ,
				Assignment = assignment
			} ;
			// Only LSS devices get an LssInfo. Vendor, product, revision and serial are 0, and
			// CustomId on a freshly built object is still 0.
			if ( assignment == EAssignment . LSS ) dnode . LssInfo = new LssDeviceInfo ( driverId , 0 , 0 , 0 , 0 , nodeId , dnode . CustomId ) ;
			return dnode ;
		}
		#endregion

		#region GetCopy

		// Для задач когда неудобно, чтобы был использована один и тот же объект в разных устройствах
		public DeviceInfoCanNode GetCopy ( )
		{
			// CustomId is set here before LssInfo exists, so its setter changes nothing. LssInfo
			// is then rebuilt separately below.
			DeviceInfoCanNode copy = new DeviceInfoCanNode ( )
			{
				Protocol = Protocol ,
				Emulated = Emulated ,
				NodeId = NodeId ,
				DriverId = DriverId ,
				CustomId = CustomId ,
				Assignment = Assignment ,
				Serial = Serial ,
				Software = Software ,
				Index = Index ,
			} ; ;

			if ( Assignment == EAssignment . LSS )
			{
				// A new LssDeviceInfo is built so the copy does not share it with this object.
				// This expects LssInfo to be set whenever Assignment is LSS.
				copy . LssInfo = new LssDeviceInfo ( LssInfo . DriverId , LssInfo . VendorId , LssInfo . ProductId , LssInfo . RevisionNumber , LssInfo . SerialNumber , LssInfo . NodeId , LssInfo.AdditionalInformation  ) ;
			}

			return copy ;
		}
		#endregion

		#region IxdefenDefaultEmulated
		/// <summary>
		/// Builds an emulated, statically assigned CANopen node from the emulated node's driver and
		/// node ids. LssInfo stays null.
		/// </summary>
		public static DeviceInfoCanNode IxdefenDefaultEmulated ( EmulatedNode en )
		{
			DeviceInfoCanNode dnode = new DeviceInfoCanNode ( )
			{
				Protocol = EProtocol . CANopen ,
				DriverId = en . CANDriverId ,
				NodeId = en . NodeId ,
				Assignment = EAssignment . Static ,
				Emulated = true ,
			} ;
			return dnode ;
		}

		public static DeviceInfoCanNode IxdefenDefaultEmulated ( byte canDriverId , byte nodeId )
		{
			DeviceInfoCanNode dnode = new DeviceInfoCanNode ( )
			{
				Protocol = EProtocol . CANopen ,
				DriverId = canDriverId ,
				NodeId = nodeId ,
				Assignment = EAssignment . Static ,
				Emulated = true ,
			} ;
			return dnode ;
		}

		#endregion

		/// <summary>
		/// Converts Protocol to and from the "protocol" attribute text. Undefined is passed as the
		/// default value.
		/// </summary>
		public static EnumStringHelper < EProtocol > EProtocolHelper = new EnumStringHelper < EProtocol > ( new Dictionary < EProtocol , IStrPtr > {
			{ EProtocol . CANopen , InternalStr . New ( "canopen" ) },
			{ EProtocol . Custom , InternalStr . New ( "custom" ) },
			{ EProtocol . Undefined , InternalStr . New ( "undefined" ) },
		} , EProtocol . Undefined ) ;
		public enum EProtocol
		{
			CANopen,
			Custom,
			Undefined,
		}
		public EProtocol Protocol ;


		public static EnumStringHelper < EAssignment > EAssignmentHelper = new EnumStringHelper < EAssignment > ( new Dictionary < EAssignment , IStrPtr > {
			{ EAssignment . Static , InternalStr . New ( "static" ) },
			{ EAssignment . LSS , InternalStr . New ( "lss" ) },
			{ EAssignment . Undefined , InternalStr . New ( "undefined" ) },
			{ EAssignment . Custom , InternalStr . New ( "custom" ) },
		} , EAssignment . Undefined ) ;
		public enum EAssignment
		{
			Static,
			LSS,
			Custom,
			Undefined,
		}
		public EAssignment Assignment ;

		public bool Emulated ;

		public static string Prefix = "can" ;
		public byte NodeId ;
		public byte DriverId ;
		public LssDeviceInfo LssInfo ;
		public string Software ;


		private uint _customId ;

		/// <summary>
		/// The setter keeps LssInfo.AdditionalInformation equal to CustomId. A value set before
		/// LssInfo exists never reaches it, so the constructors pass CustomId into LssDeviceInfo
		/// directly.
		/// </summary>
		public uint CustomId
		{
			get { return _customId ; }
			set
			{
				_customId = value ;
				if ( LssInfo != null )
				{
					LssInfo.AdditionalInformation = value ;
				}
			}
		}

		public CanOpenNode NodeWithInfoToCopy ;

		public DeviceInfoCanNode ( ) : base ( )
		{
			Protocol = EProtocol. Undefined ;
			Assignment = EAssignment. Undefined ;
			Software = "" ;
			TypePrefix = Prefix ;
		}
		/// <summary>
		/// Runs the same defaults as the parameterless constructor and then overrides them for LSS.
		/// DriverId is not taken from lssInfo and stays at its default.
		/// </summary>
		public DeviceInfoCanNode(LssDeviceInfo lssInfo) : base()
		{
			Protocol = EProtocol.Undefined;
			Assignment = EAssignment.Undefined;
			Software = "";
			TypePrefix = Prefix;

			Protocol = EProtocol.CANopen;
			Assignment = EAssignment.LSS;
			LssInfo = lssInfo;
			NodeId = lssInfo.NodeId;
			// The setter writes the same value back into lssInfo.AdditionalInformation.
			CustomId = lssInfo.AdditionalInformation;
		}

		/// <summary>
		/// Returns false if any step throws. Protocol and Assignment are read first because they
		/// decide which attributes are read next.
		/// </summary>
		public override bool LoadSpecificInfoFromXmlNode(XmlReader xmlReader)
		{
			try
			{
				LoadStdElements(xmlReader);

				Protocol = EProtocolHelper.EnumFromString(xmlReader.GetAttribute("protocol"));
				Assignment = EAssignmentHelper.EnumFromString(xmlReader.GetAttribute("assignment"));

				string drvIdStr = xmlReader.GetAttribute("driver_id");
				if(!string.IsNullOrEmpty(drvIdStr))
				{
					// Accepts a driver id only in the range 0 to 1. A missing attribute leaves
					// DriverId unchanged.
					SomeFunctions.TryParseAndWriteUInt8(drvIdStr, ref DriverId, 0, 1);
				}

				if (Protocol == EProtocol.CANopen)
				{
					string nodeIdStr = xmlReader.GetAttribute("node_id");

					if (!string.IsNullOrEmpty(nodeIdStr))
					{
						// A node id is accepted only in the range 1 to 127.
						SomeFunctions.TryParseAndWriteUInt8(nodeIdStr, ref NodeId, 1, 127);
					}

					if (Assignment == EAssignment.LSS)
					{
						// Each LSS value starts at 0 and is changed only by a successful parse.
						// DriverId and NodeId are already loaded at this point, so LssDeviceInfo
						// captures them.
						uint VendorId = 0;
						SomeFunctions.TryParseAndWriteUInt(xmlReader.GetAttribute("lss_vendor"), ref VendorId, 0, uint.MaxValue);
						uint ProductId = 0;
						SomeFunctions.TryParseAndWriteUInt(xmlReader.GetAttribute("lss_product"), ref ProductId, 0, uint.MaxValue);
						uint Revision = 0;
						SomeFunctions.TryParseAndWriteUInt(xmlReader.GetAttribute("lss_rev"), ref Revision, 0, uint.MaxValue);
						uint Serial = 0;
						SomeFunctions.TryParseAndWriteUInt(xmlReader.GetAttribute("lss_serial"), ref Serial, 0, uint.MaxValue);

						LssInfo = new LssDeviceInfo(DriverId, VendorId, ProductId, Revision, Serial, NodeId, CustomId);
					}
					else if (Assignment == EAssignment.Static)
					{
						Software = xmlReader.GetAttribute("software");
					}



				}

				// custom_id is read last, so its setter also updates the LssInfo created just
				// above. A missing or unparsable value leaves CustomId as it was.
				string customIdStr = xmlReader.GetAttribute("custom_id");
				uint customIdVal = 0;
				if (!string.IsNullOrEmpty(customIdStr) && SomeFunctions.TryParseAndWriteUInt(customIdStr, ref customIdVal, 0, uint.MaxValue))
				{
					CustomId = customIdVal;
				}

				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Refreshes Software and Serial from the live CanOpenNode, if one is given, and then
		/// writes a single element named by TypePrefix.
		/// </summary>
		public override bool SaveSpecificInfoToXmlNode(IDevice idev, XmlWriter xmlwriter)
		{

			if (idev != null)
			{
				CanOpenNode dev = idev as CanOpenNode;
				if (dev != null)
				{
					// Empty or one-character strings from the device do not overwrite the stored
					// values.
					if(dev.SwInfo.ValueString.Length > 1)
					{
						Software = dev.SwInfo.ValueString;
					}
					if(dev.SerialNumber.ValueString.Length > 1)
					{
						Serial = dev.SerialNumber.ValueString;
					}
				}
			}

			xmlwriter.WriteStartElement(TypePrefix);
			if (idev != null)
			{
				SaveStdElements(idev, xmlwriter);
			}
			else
			{
				// Without a device, the standard elements are replaced by an "error" attribute,
				// and the remaining attributes are still written.
				AddAttribute(xmlwriter, "error", "Idev is null");
			}

			AddAttribute(xmlwriter, "driver_id", DriverId.ToString());
			AddAttribute(xmlwriter, "protocol", EProtocolHelper.EnumToString(Protocol));
			AddAttribute(xmlwriter, "assignment", EAssignmentHelper.EnumToString(Assignment));

			if (Protocol == EProtocol.CANopen)
			{
				AddAttribute(xmlwriter, "node_id", NodeId.ToString());
				// The LSS branch needs LssInfo to be set. Every other assignment, including Custom
				// and Undefined, writes "software" instead.
				if (Assignment == EAssignment.LSS)
				{
					AddAttribute(xmlwriter, "lss_vendor", LssInfo.VendorId.ToString());
					AddAttribute(xmlwriter, "lss_product", LssInfo.ProductId.ToString());
					AddAttribute(xmlwriter, "lss_rev", LssInfo.RevisionNumber.ToString());
					AddAttribute(xmlwriter, "lss_serial", LssInfo.SerialNumber.ToString());
				}
				else
				{
					AddAttribute(xmlwriter, "software", Software);
				}
			}

			// A CustomId of 0 is left out. Loading then keeps CustomId unchanged, which is 0 on a
			// fresh object.
			if(CustomId != 0)
			{
				AddAttribute(xmlwriter, "custom_id", CustomId.ToString()) ;
			}

			xmlwriter.WriteEndElement();
			return true;
		}

		public override string ToStringSummary()
		{
			// For example, DriverId 1, NodeId 5 and CANopen give the tail "(DriverId:1, NodeId:5,
			// Protocol:canopen)".
			return Key . Str + "(DriverId:" + DriverId + ", NodeId:" + NodeId + ", Protocol:" + EProtocolHelper.EnumToString(Protocol) + ")" ;
		}
	}


}
