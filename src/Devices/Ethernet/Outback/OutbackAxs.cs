/*
 * Polls an AXS unit over Ethernet as a SunSpec device and publishes its readings as equipment
 * elements. A static factory creates the device only when the configured type matches. Each slow
 * refresh, until BOutback is set, the blocks read from the device are sorted into typed fields,
 * and the set of blocks present decides whether inverter-system elements or charge-controller
 * elements are registered. The element delegates read the linked blocks whenever they are
 * evaluated, and the alarms test single bits through FxWarningFlag and FxErrorFlag. Site
 * integration creates a new inverter system and hands it to a proxy bound to this device.
 */
using System;
using System.Text;
using ZalmeMex.Features;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Strings;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.Unit;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Entry;
using ZalmeMex.CStr;

using ZalmeMex.Features.Inventory;
using DeviceInventory = ZalmeMex.Inventory.DeviceInventory;
using ZalmeMex.Devices.Ethernet.Sunspec;
using ZalmeMex.Devices.Ethernet.Outback.Blocks;

namespace ZalmeMex.Devices.Ethernet.Outback
{
	public class OutbackAxs : SunSpecDevice, IManageMyIntegration
	{
		/// <summary>
		/// Compared with DeviceInfoEth.Type in CreateIfMatchDefault and also used as the text of
		/// the AXS sub-label string.
		/// </summary>
		public const string TypeName = "AXS";

		#region Sunspec blocks

		/// <summary>
		/// The block fields stay null until TryToLinkBlocks finds a block of the matching type, and
		/// the Init methods dereference them without null checks.
		/// </summary>
		public BlockCommon BCommon;

		public BlockOutback BOutback;
		public BlockOutbackFxInverter BOutbackFxInverter;
		public BlockOutbackFxInverterConfiguration BOutbackFxInverterConfiguration;
		public BlockSingleOrMultiPhaseInverter BSingleOrMultiPhaseInverter;
		public BlockSysControl BSysControl;

		public BlockBasicChargeController BBasicChargeController;
		public BlockOutbackFmChargeController BOutbackFmChargeController;
		#endregion

		#region strings
		/// <summary>
		/// Static sub-labels shared by all instances: the AXS one tags the asset-info descriptions
		/// and the GTI one tags the inverter firmware revision.
		/// </summary>
		static InternalStr _strAxs = InternalStr.New( TypeName );
		static InternalStr _strGti = InternalStr.New( "GTI" );
		#endregion

		#region CreateIfMatchDefault
		/// <summary>
		/// C# string == is ordinal and case-sensitive, so only an exact "AXS" creates a device; any
		/// other type, such as "axs" or "GTI", returns null.
		/// </summary>
		public static EthernetDevice CreateIfMatchDefault( DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr )
		{
			if( deviceInfoEth.Type == TypeName )
				return new OutbackAxs( deviceInfoEth, ethDevMgr );
			return null;
		}
		#endregion

		#region ctor

		/// <summary>
		/// All setup happens in the base class; block linking and element creation wait for
		/// RefreshSlow.
		/// </summary>
		public OutbackAxs( DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr )
			: base( deviceInfoEth, ethDevMgr )
		{
		}
		#endregion

		#region refresh


		/// <summary>
		/// BOutback == null works as the not-yet-initialised test: after a pass that finds the
		/// Outback block, later calls skip everything, even when neither block set was complete and
		/// no elements were created.
		/// </summary>
		public override void RefreshSlow()
		{
			if( IsOk && EquipmentSimpleLink != null && BOutback == null )
			{
				//	to make it possible to patch the model ids we have no more no SMDX
				TryToLinkBlocks();

				// The inverter set is tested first, so a device exposing both complete sets gets
				// only the inverter-system elements.
				if( BCommon != null && BOutback != null && BOutbackFxInverter != null && BSingleOrMultiPhaseInverter != null )
				{
					InitElementsInverterSystem( EquipmentSimpleLink );
				}
				else
				{
					// The charge-controller path requires the FM charge controller block, even
					// though InitElementSolarSys reads nothing from it.
					if( BCommon != null && BOutback != null && BBasicChargeController != null && BOutbackFmChargeController != null )
					{
						InitElementSolarSys( EquipmentSimpleLink );
					}
				}
			}
		}
		#endregion
		#region InitElements

		/// <summary>
		/// Scans Blocks in order and assigns each recognised type to its field. A later block of
		/// the same type overwrites an earlier one, unrecognised blocks are ignored, and fields are
		/// never reset to null when a block is absent.
		/// </summary>
		public void TryToLinkBlocks()
		{
			foreach( Block block in Blocks )
			{
				if( block is BlockCommon )
					BCommon = block as BlockCommon;

				else if( block is BlockOutback )
					BOutback = block as BlockOutback;

				else if( block is BlockOutbackFxInverter )
					BOutbackFxInverter = block as BlockOutbackFxInverter;

				else if( block is BlockOutbackFxInverterConfiguration )
					BOutbackFxInverterConfiguration = block as BlockOutbackFxInverterConfiguration;

				else if( block is BlockSingleOrMultiPhaseInverter )
					BSingleOrMultiPhaseInverter = block as BlockSingleOrMultiPhaseInverter;

				else if( block is BlockSysControl )
					BSysControl = block as BlockSysControl;	

				else if( block is BlockBasicChargeController	)
					BBasicChargeController = block as BlockBasicChargeController;

				else if( block is BlockOutbackFmChargeController )
					BOutbackFmChargeController = block as BlockOutbackFmChargeController;
			}
		}


		/// <summary>
		/// Registers the charge-controller view: three asset descriptions from the common and
		/// Outback blocks, plus array voltage and output power from the basic charge controller.
		/// </summary>
		public void InitElementSolarSys( Equipment equ )
		{
			// The numeric argument is the element's index. Descriptions 11 to 13 are identical in
			// both Init methods, so either layout exposes the same serial, firmware and MAC
			// entries.
			new ElementDescription( equ, 11, CStrGeneric.SerialNumber, CStrGeneric.AssetInfo, _strAxs, BCommon.CSerialNumber, "AXS Serial Number" ) { InDashboard = true };
			new ElementDescription( equ, 12, CStrGeneric.FirmwareVersion, CStrGeneric.AssetInfo, _strAxs, BCommon.CVersion, "AXS Software Revision" ) { InDashboard = true };
			new ElementDescription( equ, 13, CStrSite.MacAddress, CStrGeneric.AssetInfo, _strAxs, BOutback.OutBackMacAddress, "AXS Ethernet MAC Address" );

			// The fields passed directly are read from the block by the element itself; "Array" is
			// created as a new sub-label here rather than taken from a shared string class.
			new ElementData( equ, 21, CStrGeneric.Voltage, InternalStr.New( "Array" ), null, Unit.Volt, BBasicChargeController.CcArrayVoltage, RecordMode.EnabledByDefault, "Array Voltage" ) { InDashboard = true };
			new ElementData( equ, 31, CStrGeneric.Power, CStrGeneric.Converter, CStrGeneric.Output, Unit.Watt, BBasicChargeController.CcWatts, RecordMode.EnabledByDefault, "Output Power" ) { InDashboard = true };
		}
		/// <summary>
		/// Registers the inverter-system view: descriptions, status codes, AC/DC measurements,
		/// temperatures, and sixteen bit alarms taken from the FX warning and error registers.
		/// </summary>
		public void InitElementsInverterSystem( Equipment equ )
		{
			new ElementDescription( equ, 11, CStrGeneric.SerialNumber, CStrGeneric.AssetInfo, _strAxs, BCommon.CSerialNumber, "AXS Serial Number" ) { InDashboard = true };
			new ElementDescription( equ, 12, CStrGeneric.FirmwareVersion, CStrGeneric.AssetInfo, _strAxs, BCommon.CVersion, "AXS Software Revision" ) { InDashboard = true };
			new ElementDescription( equ, 13, CStrSite.MacAddress, CStrGeneric.AssetInfo, _strAxs, BOutback.OutBackMacAddress, "AXS Ethernet MAC Address" );

			// Joins the three configuration firmware numbers with dots at read time, so major 1,
			// mid 6 and minor 2 display as "1.6.2".
			new ElementDescription( equ, 21, CStrGeneric.FirmwareVersion, CStrGeneric.AssetInfo, _strGti, delegate() { return BOutbackFxInverterConfiguration.FXconfigMajorFirmwareNumber.GetString()+"."+BOutbackFxInverterConfiguration.FXconfigMidFirmwareNumber.GetString()+"."+BOutbackFxInverterConfiguration.FXconfigMinorFirmwareNumber.GetString(); }, null, "GTI Software Revision" );

			// Status elements take two delegates: the first gives the displayed text and the
			// second the raw numeric value used for recording.
			new ElementData( equ, 11, CStrInverter.InverterMode, CStrGeneric.Inverter, null, Unit.None, delegate() { 
				// Maps the raw operating-mode code to a label. Codes 0x0B to 0x0D and anything
				// above 0x0E fall through to "Unknown State".
				switch( BOutbackFxInverter.FxInverterOperatingMode.AsUInt16 )
				{
								case 0x00 : return "Off" ;
								case 0x01 : return "Searching" ;
								case 0x02 : return "Inverting" ;
								case 0x03 : return "Charging" ;
								case 0x04 : return "Silent" ;
								case 0x05 : return "Float" ;
								case 0x06 : return "EQ" ;
								case 0x07 : return "Charger Off" ;
								case 0x08 : return "Support" ;
								case 0x09 : return "Selling" ;
								case 0x0A : return "Pass Through" ;
								case 0x0E : return "Offsetting" ; //14
								default :   return "Unknown State" ; ;
				} }, delegate(){ return BOutbackFxInverter.FxInverterOperatingMode.AsUInt16; } , RecordMode.DisabledByDefault , "Operating Status" ) { InDashboard = true };
			// Sell and control status have no label table; the text is the raw code in
			// invariant-culture decimal, so 3 displays as "3".
			new ElementData( equ, 12, CStrInverter.SellStatus, CStrGeneric.Inverter, null, Unit.None, delegate() { uint u = BOutbackFxInverter.FxSellStatus.AsUInt16; return BOutbackFxInverter.FxSellStatus.AsUInt16.ToString( System.Globalization.CultureInfo.InvariantCulture ); }, delegate() { return BOutbackFxInverter.FxSellStatus.AsUInt16; }, RecordMode.DisabledByDefault, "Sell Status" );
			new ElementData( equ, 13, CStrInverter.ControlStatus, CStrGeneric.Inverter, null, Unit.None, delegate() { uint u = BSysControl.ObControlStatus.AsUInt16; return BSysControl.ObControlStatus.AsUInt16.ToString( System.Globalization.CultureInfo.InvariantCulture ); }, delegate() { return BSysControl.ObControlStatus.AsUInt16; }, RecordMode.DisabledByDefault, "Control Status" );

			new ElementData( equ, 21, CStrGeneric.Voltage, CStrGeneric.ACOutput, null, Unit.Volt, BOutbackFxInverter.FxACOutputVoltage, RecordMode.EnabledByDefault, "AC Output Voltage" ) { InDashboard = true };
			new ElementData( equ, 22, CStrGeneric.Current, CStrGeneric.ACOutput, null, Unit.Ampere, BOutbackFxInverter.FxInverterOutputCurrent, RecordMode.EnabledByDefault, "AC Output Current" ) { InDashboard = true };
			new ElementData( equ, 23, CStrGeneric.Power, CStrGeneric.ACOutput, null, Unit.Watt ,
				delegate()
				{
					// AC power is derived, not read: scaled current times scaled voltage,
					// formatted with two decimals in the current culture. For example, 10.5 A ×
					// 230 V = 2415 displays as "2415.00".
					string s = ( BOutbackFxInverter.FxInverterOutputCurrent.AsFloatWithScale * BOutbackFxInverter.FxACOutputVoltage.AsFloatWithScale ).ToString( "F2" );
					return s;
				}
			, delegate() { return BOutbackFxInverter.FxInverterOutputCurrent.AsFloatWithScale * BOutbackFxInverter.FxACOutputVoltage.AsFloatWithScale; }, RecordMode.EnabledByDefault, "AC Output Power" ) { InDashboard = true };

			new ElementData( equ, 31, CStrGeneric.Voltage, CStrGeneric.ACInput, null, Unit.Volt, BOutbackFxInverter.FxACInputVoltage, RecordMode.EnabledByDefault, "AC Input Voltage" ) { InDashboard = true };
			// Grid input current is the sum of charge and buy currents, so 3.2 A + 1.5 A gives 4.7
			// and displays as "4.70"; sell current is not subtracted.
			new ElementData( equ, 32, CStrInverter.InputCurrentFromTheGrid, CStrGeneric.ACInput, null, Unit.Ampere, delegate() { return ( BOutbackFxInverter.FxInverterChargeCurrent.AsFloatWithScale +  BOutbackFxInverter.FxInverterBuyCurrent.AsFloatWithScale ).ToString( "F2" ); }, delegate() { return BOutbackFxInverter.FxInverterChargeCurrent.AsFloatWithScale + BOutbackFxInverter.FxInverterBuyCurrent.AsFloatWithScale; }, RecordMode.EnabledByDefault, "Input Current From TheGrid : Charge+Buy" );
			new ElementData( equ, 33, CStrGeneric.Frequency, CStrGeneric.ACInput, null, Unit.Hertz, BOutbackFxInverter.FxACInputFrequency, RecordMode.EnabledByDefault, "Input Frequency" );
			new ElementData( equ, 34, CStrInverter.InverterChargerCurrent, CStrGeneric.ACInput, null, Unit.Ampere, BOutbackFxInverter.FxInverterChargeCurrent, RecordMode.EnabledByDefault, "Inverter Charger Current" );
			new ElementData( equ, 35, CStrInverter.InverterBuyCurrent, CStrGeneric.ACInput, null, Unit.Ampere, BOutbackFxInverter.FxInverterBuyCurrent, RecordMode.EnabledByDefault, "Inverter Buy Current" );
			new ElementData( equ, 36, CStrInverter.InverterSellCurrent, CStrGeneric.ACInput, null, Unit.Ampere, BOutbackFxInverter.FxInverterSellCurrent, RecordMode.EnabledByDefault, "Inverter Sell Current" );

			new ElementData( equ, 41, CStrGeneric.Current, CStrGeneric.DCInput, null, Unit.Ampere, BSingleOrMultiPhaseInverter.DCCurrent, RecordMode.EnabledByDefault, "Input Current" );
			new ElementData( equ, 42, CStrGeneric.Power, CStrGeneric.DCInput, null, Unit.Watt ,
				delegate()
				{
					// The displayed text comes from the block point's own GetString, while the
					// recorded value is the scaled float from AsFloatWithScale.
					return BSingleOrMultiPhaseInverter.DCPower.GetString();
				}
			, delegate()
				{
					return BSingleOrMultiPhaseInverter.DCPower.AsFloatWithScale;
				}, RecordMode.EnabledByDefault, "Input Power" );

			new ElementData( equ, 43, CStrGeneric.Voltage, CStrGeneric.Battery, null, Unit.Volt, BOutbackFxInverter.FxBatteryVoltage, RecordMode.EnabledByDefault, "The Battery Voltage" );

			new ElementData( equ, 51, CStrGeneric.Temperature, CStrGeneric.Battery, null, Unit.DegreeCelsius, BOutback.OutBackTempBatt, RecordMode.EnabledByDefault, "Battery Temperature" );
			new ElementData( equ, 52, CStrGeneric.AmbientTemperature, CStrSensAct.Sensors, null, Unit.DegreeCelsius, BOutback.OutBackTempAmbient, RecordMode.EnabledByDefault, "Ambient Temperature" );
			new ElementData( equ, 53, CStrInverter.TemperatureCompensatedTargetBatteryVoltage, CStrGeneric.Temperature, null, Unit.DegreeCelsius, BOutbackFxInverter.FxTempCompTargetVoltage, RecordMode.DisabledByDefault, "Temperature Compensated Target Battery Voltage" );
			new ElementData( equ, 54, CStrInverter.TransformerTemperature, CStrGeneric.Temperature, null, Unit.DegreeCelsius, BOutbackFxInverter.FxTransformerTemp, RecordMode.DisabledByDefault, "Transformer Temperature" );
			new ElementData( equ, 55, CStrInverter.CapacitorTemperature, CStrGeneric.Temperature, null, Unit.DegreeCelsius, BOutbackFxInverter.FxCapacitorTemp, RecordMode.DisabledByDefault, "Capacitor Temperature" );
			new ElementData( equ, 56, CStrInverter.FetTemperature, CStrGeneric.Temperature, null, Unit.DegreeCelsius, BOutbackFxInverter.FxFetTemp, RecordMode.DisabledByDefault, "FET Temperature" );

			// Warning alarm ids 1 to 8 select bits 0 to 7 of the FX warning flags; each alarm is
			// evaluated through its delegate on every read.
			new ElementAlarm( equ , 11 , CStrInverter.AcInputFrequencyTooHigh, CStrInverter.GtiWarnings, SeverityType.Minor, 0, delegate() { return FxWarningFlag( 1 ); }, "" );
			new ElementAlarm( equ , 12 , CStrInverter.AcInputFrequencyTooLow, CStrInverter.GtiWarnings, SeverityType.Minor, 0, delegate() { return FxWarningFlag( 2 ); }, "" );
			new ElementAlarm( equ , 13 , CStrInverter.AcInputVoltageTooLow, CStrInverter.GtiWarnings, SeverityType.Minor, 0, delegate() { return FxWarningFlag( 3 ); }, "" );
			new ElementAlarm( equ , 14 , CStrInverter.AcInputVoltageTooHigh, CStrInverter.GtiWarnings, SeverityType.Minor, 0, delegate() { return FxWarningFlag( 4 ); }, "" );
			new ElementAlarm( equ , 15 , CStrInverter.AcInputCurrentExceedsMax, CStrInverter.GtiWarnings, SeverityType.Minor, 0, delegate() { return FxWarningFlag( 5 ); }, "" );
			new ElementAlarm( equ , 16 , CStrInverter.TemperatureSensorBad, CStrInverter.GtiWarnings, SeverityType.Minor, 0, delegate() { return FxWarningFlag( 6 ); }, "" );
			new ElementAlarm( equ , 17 , CStrGeneric.CommunicationFailure, CStrInverter.GtiWarnings, SeverityType.Minor, 0, delegate() { return FxWarningFlag( 7 ); }, "" );
			new ElementAlarm( equ , 18 , CStrInverter.CoolingFanFault, CStrInverter.GtiWarnings, SeverityType.Minor, 0, delegate() { return FxWarningFlag( 8 ); }, "" );

			// Error alarms use the same bit scheme on the FX error flags, with Major severity
			// instead of Minor.
			new ElementAlarm( equ , 31 , CStrInverter.LowACOutputvoltage, CStrInverter.GtiErrors, SeverityType.Major, 0, delegate() { return FxErrorFlag( 1 ); }, "" );
			new ElementAlarm( equ , 32 , CStrInverter.StackingError, CStrInverter.GtiErrors, SeverityType.Major, 0, delegate() { return FxErrorFlag( 2 ); }, "" );
			new ElementAlarm( equ , 33 , CStrInverter.OverTemperatureError, CStrInverter.GtiErrors, SeverityType.Major, 0, delegate() { return FxErrorFlag( 3 ); }, "" );
			new ElementAlarm( equ , 34 , CStrInverter.LowBatteryVoltage, CStrInverter.GtiErrors, SeverityType.Major, 0, delegate() { return FxErrorFlag( 4 ); }, "" );
			new ElementAlarm( equ , 35 , CStrInverter.PhaseLoss, CStrInverter.GtiErrors, SeverityType.Major, 0, delegate() { return FxErrorFlag( 5 ); }, "" );
			new ElementAlarm( equ , 36 , CStrInverter.HighBatteryVoltage, CStrInverter.GtiErrors, SeverityType.Major, 0, delegate() { return FxErrorFlag( 6 ); }, "" );
			new ElementAlarm( equ , 37 , CStrInverter.ACOutputShorted, CStrInverter.GtiErrors, SeverityType.Major, 0, delegate() { return FxErrorFlag( 7 ); }, "" );
			new ElementAlarm( equ , 38 , CStrInverter.ACBackfeed, CStrInverter.GtiErrors, SeverityType.Major, 0, delegate() { return FxErrorFlag( 8 ); }, "" );
		}

		/// <summary>
		/// Tests bit (id - 1) of the 16-bit warning register and returns false while no FX inverter
		/// block is linked. With flags 0x0005, id 3 gives mask 4 and 5 &amp; 4 = 4, so true; id 2
		/// gives mask 2 and 5 &amp; 2 = 0, so false. Ids 17 to 32 shift past bit 15 and give false.
		/// </summary>
		public bool FxWarningFlag( int id )
		{
			if( BOutbackFxInverter == null )
				return false;
			return !( ( BOutbackFxInverter.FxWarningFlags.AsUInt16 & ( 1 << ( id - 1 ) ) ) == 0 );
		}

		/// <summary>
		/// Same 1-based bit test as FxWarningFlag, applied to the FX error register; for example,
		/// flags 0x0080 with id 8 gives mask 128, so true.
		/// </summary>
		public bool FxErrorFlag( int id )
		{
			if( BOutbackFxInverter == null )
				return false;
			return !( ( BOutbackFxInverter.FxErrorFlags.AsUInt16 & ( 1 << ( id - 1 ) ) ) == 0 );
		}

		#endregion
		#region tests
		/// <summary>
		/// Manual console check: builds a device with no manager, reads its blocks once and prints
		/// them; it never calls RefreshSlow, so no elements are created.
		/// </summary>
		public static void Testjp( )
		{
			OutbackAxs ax = new OutbackAxs( new DeviceInfoEth() {Index=1, IpAddress="203.0.113.70", Port=502} , null );
			ax.RefreshBlocks();
			ax.DislplayBlocksInConsole();
		}

		#endregion
		#region IManageMyIntegration implementation

		/// <summary>
		/// Each call asks the inventory for a new inverter system and binds it to this device
		/// through the proxy, then reports success unconditionally.
		/// </summary>
		public override bool TryToIntegrateInSite( DeviceInventory inventoryMgr )
		{
			InverterSystem inverterSystem = inventoryMgr.GetNewInverterSystem();
			ProxyInverterOutbackAxs.BindWithInverterSystem( inverterSystem, this );

			return true;
		}

		/// <summary>
		/// No cleanup is done here; removal is reported as successful as-is.
		/// </summary>
		public override bool ManageRemoval()
		{
			return true;
		}
		#endregion
	}
}
