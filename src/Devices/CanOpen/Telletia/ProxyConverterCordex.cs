/*
 * Exposes a CAN-open converter node as an equipment proxy, with product info rows, measurement
 * rows, alarms and control commands in the equipment tables. Construction goes through
 * BindWithConverter, and LinkWithCANNodeConverter later attaches the node and rebuilds the tables.
 * The data getters, alarm predicates and commands all read or write through MyCANConverter, so
 * most of them need that link in place before they run. Commands go to the node as 8-byte RPDO 2
 * frames whose first byte selects the action. RefreshSlow, on a periodic call, asks the node to
 * resend its alarm data whenever the node reports an alarm change.
 */
using System;

using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.CStr;

using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.License;
using ZalmeMex.Entry;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Devices.CanOpen.Telletia;
using ZalmeMex.Features.Strings;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.Devices.CanOpen.Telletia {
	public class ProxyConverterCordex : ProxyEquipment {
		
		/// <summary>
		/// Null until LinkWithCANNodeConverter assigns it. RefreshPresence is the only member here
		/// that checks for null before using it.
		/// </summary>
		public NodeConverterCordex MyCANConverter;

		private readonly CordexBooleanSettings _cordexBooleanSettings;


		/// <summary>
		/// Assigned once in the constructor. It is the equipment this proxy serves, and its Present
		/// flag and Id are used below.
		/// </summary>
		public ZalmeMex.Equipments.Converter MyConverter;
		public ElementControl EcoLocateRect;
		public ElementControl EcoChangePhase;
		public UInt32 ModuleDelay;
		/// <summary>
		/// These alarm fields are filled by InitTableAlarm, and each call replaces them with new
		/// ElementAlarm objects.
		/// </summary>
		public ElementAlarm ConverterFailAlarm;
		public ElementAlarm ConverterMinorAlarm;
		public ElementAlarm VoltageInputHighAlarm;
		public ElementAlarm VoltageInputLowAlarm;
		public ElementAlarm FanFailAlarm;
		public ElementAlarm CurrentLimitAlarm;
		public ElementAlarm OverTemperatureAlarm;
		public ElementAlarm TemperatureSensorFailAlarm;
		public ElementAlarm SoftstartAlarm;
		public ElementAlarm OutputCurrentLowAlarm;
		public ElementAlarm CommsLostAlarm;
		public ElementAlarm OutputFuseOpenAlarm;
		public ElementAlarm VoltageInputFailAlarm;
		public ElementAlarm ModuleFailAlarm;
		public ElementAlarm OvpShutdownAlarm;
		public ElementAlarm ThermalShutdownAlarm;
		public ElementAlarm InputVoltageShutdownAlarm;
		public ElementAlarm NoOutputPowerAlarm;
		public ElementAlarm StartupPendingAlarm;
		public ElementAlarm FuseVoltageInvalidAlarm;
		public ElementAlarm AmbientTemperatureInvalidAlarm;
		public ElementAlarm OutputCurrentInvalidAlarm;
		public ElementAlarm AuxillaryInputAlarm;
		public ElementAlarm HeatsinkTemperatureInvalidAlarm;
		public ElementAlarm InputVoltageInvalidAlarm;
		public ElementAlarm OutputVoltageInvalidAlarm;
		public ElementAlarm FanFailShutdownAlarm;
		public ElementAlarm OutputVoltageFoldbackAlarm;
		public ElementAlarm SubConverterNFailedAlarm;

		#region ProxyDcConverter

		/// <summary>
		/// The as cast gives null when the DC system's proxy is of another type, so ControlLocate
		/// depends on it being a ProxyDcSystemConverterCordex.
		/// </summary>
		public ProxyDcSystemConverterCordex ProxyDcConverter {
			get {
				return MyConverter.MyDcSystemConverter.Proxy as ProxyDcSystemConverterCordex;
			}
		}

		#endregion

		// ---------------------------------------------------------------------
		private ProxyConverterCordex( Converter conv )
			: base( conv ) {
			_cordexBooleanSettings = new CordexBooleanSettings();
			MyConverter = conv;

			_cordexBooleanSettings.BooleanSettings = 32;
		}

		// ---------------------------------------------------------------------
		public static ProxyConverterCordex BindWithConverter( Converter conv ) {
			// The constructor is private, so this factory is the only way to build the proxy. The
			// CAN node is attached later, not here.
			return new ProxyConverterCordex( conv );
		}

		public bool CommsLost {
			get {
				// Delegates the timeout test to the node, passing the threshold 10000 in whatever
				// unit DeviceIsNotRespondingSince uses.
				return MyCANConverter.DeviceIsNotRespondingSince( 10000 );
			}
		}

		public bool IsActive {
			get {
				return !CommsLost;
			}
		}

		// ---------------------------------------------------------------------
		#region InitTableDescription
		public override void InitTableDescription() {
			// Description rows use ids 1, 4, 5 and 21. Only the node id row passes a license
			// level, LicInfo.Basic.
			new ElementDescription( BindedEqu, 1, CStrGeneric.ProductName, CStrGeneric.ProductInfo, null, GetProductName, null, CStrConverterTelletia.ProductNameHelp.Str );
			new ElementDescription( BindedEqu, 4, CStrGeneric.SoftwareVersion, CStrGeneric.ProductInfo, null, GetSoftwareVersion, null, CStrConverterTelletia.SoftwareVersionHelp.Str );
			new ElementDescription( BindedEqu, 5, CStrGeneric.SerialNumber, CStrGeneric.ProductInfo, null, GetSerialNumberText, null, CStrGeneric.SerialNumber.Str );
			new ElementDescription( BindedEqu, 21, CStrGeneric.CanOpenNodeId, CStrGeneric.CanBus, null, GetNodeIdText, null, CStrHelp.CanNodeIdHelp.Str, LicInfo.Basic );
		}
		#endregion
		// ---------------------------------------------------------------------
		#region InitTableData
		public override void InitTableData() {
			// Row ids come from this counter. The last row passes cpt without incrementing it, so
			// the six rows get ids 1 to 6.
			UInt32 cpt = 1;
			new ElementData( BindedEqu, cpt++, CStrGeneric.Current, CStrGeneric.DCOutput,
				null, Unit.Ampere, GetOutputCurrentText, GetOutputCurrentValue, RecordMode.DisabledByDefault, "The current delivered by the converter" );
			new ElementData( BindedEqu, cpt++, CStrGeneric.Voltage, CStrGeneric.DCOutput,
				null, Unit.Volt, GetOutputVoltageText, GetOutputVoltageValue, RecordMode.DisabledByDefault, "The voltage delivered by the converter" );
			new ElementData( BindedEqu, cpt++, CStrConverterTelletia.CapturedOutputCurrent, CStrGeneric.DCOutput,
				null, Unit.Ampere, GetCapturedOutputCurrentText, GetCapturedOutputCurrentValue, RecordMode.DisabledByDefault, "The voltage delivered by the converter" );
			new ElementData( BindedEqu, cpt++, CStrGeneric.Voltage, CStrGeneric.DCInput,
				null, Unit.Volt, GetInputVoltageText, GetInputVoltageValue, RecordMode.DisabledByDefault, "The voltage delivered by the converter" );
			new ElementData( BindedEqu, cpt++, CStrConverterTelletia.IntakeTemperature, CStrGeneric.Converter, CStrGeneric.Temperature,
				Unit.Volt, GetIntakeTemperatureText, GetIntakeTemperatureValue, RecordMode.DisabledByDefault, "The voltage delivered by the converter" );
			new ElementData( BindedEqu, cpt, CStrConverterTelletia.IntakeTemperature, CStrGeneric.Converter, CStrGeneric.Temperature,
				Unit.Volt, GetExhaustTemperatureText, GetExhaustTemperatureValue, RecordMode.DisabledByDefault, "The voltage delivered by the converter" );
		}
		#endregion
		// ---------------------------------------------------------------------
		#region InitTableConfig
		public override void InitTableConfig() {
		}
		#endregion
		// ---------------------------------------------------------------------
		#region InitTableControl
		public override void InitTableControl() {

			// Clearing first lets the table be rebuilt by a later call without the ids left by an
			// earlier one.
			TableControl.Clear();

			//combined locate control
			BindedEqu.ElementControl( 1, CStrGeneric.Blink, CStrGeneric.Converter, null, ControlLocate,
				"", null );

			// The list order maps loop index i to AlarmByte i, which is read back as alarmBytes[i
			// - 1].
			List<OdEntInt> alarmBytes = new List<OdEntInt>();

			alarmBytes.Add( MyCANConverter.AlarmByte1 );
			alarmBytes.Add( MyCANConverter.AlarmByte2 );
			alarmBytes.Add( MyCANConverter.AlarmByte3 );
			alarmBytes.Add( MyCANConverter.AlarmByte4 );
			alarmBytes.Add( MyCANConverter.AlarmByte5 );
			alarmBytes.Add( MyCANConverter.AlarmByte6 );
			alarmBytes.Add( MyCANConverter.AlarmByte7 );

			// The emulation controls take ids 10 to 16, one per alarm byte, after the locate
			// control's id 1.
			UInt32 offset = 10;
			for ( int i = 1; i <= 7; i++ ) {
				String Name;
				Name = String.Format( "Fake Alarm Byte {0}", i );
				// j and alarmByte are declared inside the loop, so each delegate captures its own
				// copies rather than sharing the last iteration's values.
				UInt32 j = 0;
				OdEntInt alarmByte = alarmBytes[ i - 1 ];
				ElementControl ecoAlarmByte = BindedEqu.ElementControl( offset++, InternalStr.New(Name), InternalStr.New("Fake Alarms"), null,
					delegate( string value ) { // delegate for SetValue
						// Accepts only 0 to 255. For example, "200" sets j to 200 and emulates
						// that value on the matching alarm byte, while "300" fails the range
						// check, returns BadArgument and leaves the byte unchanged.
						if ( TrySet( SomeFunctions.TryParseAndWriteUInt( value, ref j, 0, 255 ) ) == SomeEnum.SetValueCode.Ok ) {
							alarmByte.EmulValue( (Int32)j );
							return SomeEnum.SetValueCode.Ok;
						} else {
							return SomeEnum.SetValueCode.BadArgument;
						}
					},
				"Enter value between 0 to 0xFF to fake active alarms.", alarmByte );
				// Makes each emulation control require the UnderDev license level.
				ecoAlarmByte.RequLic = LicInfo.UnderDev;
			}


		}
		#endregion
		
		/// <summary>
		/// The node is linked both ways before InitTableAll runs, so anything it builds that reads
		/// MyCANConverter finds the node.
		/// </summary>
		public void LinkWithCANNodeConverter( NodeConverterCordex nodeCor ) {
			MyCANConverter = nodeCor;
			MyCANConverter.EquipmentSimpleLink = MyConverter;
			MyConverter.InitTableAll();
		}

		public void RefreshPresence() {

			if ( MyCANConverter != null ) {
				// Presence follows the node's availability, and it falls back to false while no
				// node is linked.
				MyConverter.Present = MyCANConverter.IsAvailable;
			} else {
				MyConverter.Present = false;

			}
		}

		public override void RefreshSlow() {

			// Only a change reported by the node triggers a request, so the refresh request isn't
			// sent on every slow cycle.
			if ( MyCANConverter.IsAlarmChanged ) {
				AskAlarmVectorRefresh();
			}
		}

		public void AskAlarmVectorRefresh() {

			// All eight bytes start at zero, and only the command byte is set.
			byte[] data = new byte[ 8 ];
			data[ 0 ] = 0x45;	// command conbventer to refresh Alarm Data

			MyCANConverter.CanOpenMgr.RpdoSend( MyCANConverter.MyNodeId, 2, data );
		}

		public void AdjustVoltage( float offsetAdjustement ) {
			// Offsets up to 0.02 in magnitude, including exactly 0.02, send nothing. Otherwise the
			// value is scaled by 100 into byte 1, so 0.05 is sent as 5.
			if ( Math.Abs( offsetAdjustement ) > 0.02f ) {
				byte[] data = new byte[ 8 ];
				data[ 0 ] = 0x04;
				data[ 1 ] = (byte)( offsetAdjustement * 100.0f );

				MyCANConverter.CanOpenMgr.RpdoSend( MyCANConverter.MyNodeId, 2, data );
			}
		}

		public void Locate() {
			// Same RPDO 2 frame layout as the other commands, with command 0x3F in byte 0 and byte
			// 1 cleared.
			byte[] data = new byte[ 8 ];
			data[ 0 ] = 0x3F;
			data[ 1 ] = 0x00;

			MyCANConverter.CanOpenMgr.RpdoSend( MyCANConverter.MyNodeId, 2, data );
		}

		#region InitTableAlarm
		public override void InitTableAlarm() {
			// Alarm ids count up from 1 and the last alarm passes cpt without incrementing it, so
			// the 29 alarms get ids 1 to 29.
			UInt32 cpt = 1;
			// Cleared so that a repeated call rebuilds the table rather than keeping the earlier
			// entries.
			TableAlarm.Clear();
			ConverterFailAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Converter Fail"), SomeEnum.SeverityType.Major, 0, IsConverterFailActive,
				"The converter must be replaced because of a DC Failure." );
			ConverterMinorAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Minor Problem"), SomeEnum.SeverityType.Minor, 0, IsConverterMinorActive,
				"" );
			VoltageInputHighAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Voltage Input High"), SomeEnum.SeverityType.Minor, 0, IsVoltageInputHighActive,
				"" );
			VoltageInputLowAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Voltage Input Low"), SomeEnum.SeverityType.Minor, 0, IsVoltageInputLowActive,
				"" );
			FanFailAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Fan Fail"), SomeEnum.SeverityType.Minor, 0, IsFanFailActive,
				"" );
			CurrentLimitAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Current Limit"), SomeEnum.SeverityType.Minor, 0, IsCurrentLimitActive,
				"" );
			OverTemperatureAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Over Temperature"), SomeEnum.SeverityType.Minor, 0, IsOverTemperatureActive,
				"" );
			TemperatureSensorFailAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Temperature Sensor Fail"), SomeEnum.SeverityType.Minor, 0, IsTemperatureSensorFailActive,
				"" );
			SoftstartAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Soft Start"), SomeEnum.SeverityType.Minor, 0, IsSoftstartActive,
				"" );
			OutputCurrentLowAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Output Current Low"), SomeEnum.SeverityType.Minor, 0, IsOutputCurrentLowActive,
				"" );
			CommsLostAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Comms Lost"), SomeEnum.SeverityType.Minor, 0, IsCommsLostActive,
				"" );
			OutputFuseOpenAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Output Fuse Open"), SomeEnum.SeverityType.Major, 0, IsOutputFuseOpenActive,
				"" );
			VoltageInputFailAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Voltage Input Fail"), SomeEnum.SeverityType.Minor, 0, IsVoltageInputFailActive,
				"");
			ModuleFailAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Module Fail"), SomeEnum.SeverityType.Minor, 0, IsModuleFailActive,
				"");
			OvpShutdownAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("OVP Shutdown"), SomeEnum.SeverityType.Major, 0, IsOvpShutdownActive,
				"");
			ThermalShutdownAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Thermal Shutdown"), SomeEnum.SeverityType.Major, 0, IsThermalShutdownActive,
				"");
			InputVoltageShutdownAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Input Voltage Shutdown"), SomeEnum.SeverityType.Major, 0, IsInputVoltageShutdownActive,
				"");
			NoOutputPowerAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("No Output Power"), SomeEnum.SeverityType.Major, 0, IsNoOutputPowerActive,
				"");
			StartupPendingAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Startup Pending"), SomeEnum.SeverityType.Minor, 0, IsStartupPendingActive,
				"");
			FuseVoltageInvalidAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Fuse Voltage Invalid"), SomeEnum.SeverityType.Minor, 0, IsFuseVoltageInvalidActive,
				"");
			AmbientTemperatureInvalidAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Ambient Temperature Invalid"), SomeEnum.SeverityType.Minor, 0, IsAmbientTemperatureInvalidActive,
				"");
			OutputCurrentInvalidAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Output Current Invalid"), SomeEnum.SeverityType.Minor, 0, IsOutputCurrentInvalidActive,
				"");
			AuxillaryInputAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Auxilary Input"), SomeEnum.SeverityType.Minor, 0, IsAuxiliaryInputActive,
				"");
			HeatsinkTemperatureInvalidAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Heatsink Temperature Invalid"), SomeEnum.SeverityType.Minor, 0, IsHeatsinkTemperatureInvalidActive,
				"");
			InputVoltageInvalidAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Input Voltage Invalid"), SomeEnum.SeverityType.Minor, 0, IsInputVoltageInvalidActive,
				"");
			OutputVoltageInvalidAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Output Voltage Invalid"), SomeEnum.SeverityType.Minor, 0, IsOutputVoltageInvalidActive,
				"");
			FanFailShutdownAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Fan Fail Shutdown"), SomeEnum.SeverityType.Major, 0, IsFanFailShutdownActive,
				"");
			OutputVoltageFoldbackAlarm = new ElementAlarm( BindedEqu, cpt++, InternalStr.New("Output Voltage Foldback"), SomeEnum.SeverityType.Minor, 0, IsOutputVoltageFoldbackActive,
				"");
			SubConverterNFailedAlarm = new ElementAlarm( BindedEqu, cpt, InternalStr.New("Sub Converter N Fail"), SomeEnum.SeverityType.Minor, 0, IsSubConverterNFailedActive,
				"");
		}
		#endregion

		#region InitTableData

		/// <summary>
		/// These getters read the node's object-dictionary entries each time they are called, and
		/// InitTableDescription and InitTableData pass them as delegates.
		/// </summary>
		private string GetProductName() {
			return MyCANConverter.DeviceName.GetEntryAsString();
		}
		private string GetSoftwareVersion() {
			return MyCANConverter.SoftwareVersion.GetEntryAsString();
		}
		private string GetSerialNumberText() {
			// Without LSS info on the node, the serial number is shown as the generic Unknown text
			// instead of being read from the node's entry.
			return (MyCANConverter.InfoCo.LssInfo == null ? CStrApi.Unknown.Str : MyCANConverter.TextSerialNumber.GetEntryAsString());
		}
		private string GetNodeIdText() {
			return MyCANConverter.MyNodeIdMulti.ToString( StringMgr.TheCultureInfo );
		}
		private string GetOutputCurrentText() {
			// Each Text getter formats its value with one decimal in the shared number format, so
			// 12.36 shows as "12.4". Its Value twin returns the raw value as an object.
			return MyCANConverter.OutputCurrent.Value.ToString( "F1", StringMgr.TheNumberFormat );
		}
		private object GetOutputCurrentValue() {
			return MyCANConverter.OutputCurrent.Value;
		}
		private string GetOutputVoltageText() {
			return MyCANConverter.OutputVoltage.Value.ToString( "F1", StringMgr.TheNumberFormat );
		}
		private object GetOutputVoltageValue() {
			return MyCANConverter.OutputVoltage.Value;
		}
		private string GetCapturedOutputCurrentText() {
			return MyCANConverter.CapturedOutputCurrent.Value.ToString( "F1", StringMgr.TheNumberFormat );
		}
		private object GetCapturedOutputCurrentValue() {
			return MyCANConverter.CapturedOutputCurrent.Value;
		}
		private string GetInputVoltageText() {
			return MyCANConverter.InputVoltage.Value.ToString( "F1", StringMgr.TheNumberFormat );
		}
		private object GetInputVoltageValue() {
			return MyCANConverter.InputVoltage.Value;
		}
		private string GetIntakeTemperatureText() {
			return MyCANConverter.IntakeTemperature.Value.ToString( "F1", StringMgr.TheNumberFormat );
		}
		private object GetIntakeTemperatureValue() {
			return MyCANConverter.IntakeTemperature.Value;
		}
		private string GetExhaustTemperatureText() {
			return MyCANConverter.ExhauseTemperature.Value.ToString( "F1",StringMgr.TheNumberFormat );
		}
		private object GetExhaustTemperatureValue() {
			return MyCANConverter.ExhauseTemperature.Value;
		}

		#endregion
		#region InitTableControl
		/// <summary>
		/// The string argument is ignored. Every converter's locate state in the DC system is
		/// cleared first, so only this converter, found by its Id, is left located. CommandExecuted
		/// tells the caller the action ran.
		/// </summary>
		private SomeEnum.SetValueCode ControlLocate( string ignored ) {
			ProxyDcConverter.ClearLocateConverters();
			ProxyDcConverter.Locate( MyConverter.Id );
			return SomeEnum.SetValueCode.CommandExecuted;
		}
		#endregion

		#region InitTableAlarm
		/// <summary>
		/// Each alarm predicate returns a flag property of the node and sends nothing on the bus,
		/// while the alarm data itself is refreshed through RefreshSlow.
		/// </summary>
		private bool IsConverterFailActive() {
			return MyCANConverter.InModuleFailAlarm;
		}
		private bool IsConverterMinorActive() {
			return MyCANConverter.InMinorAlarm;
		}
		private bool IsVoltageInputHighActive() {
			return MyCANConverter.InInputVoltageHighAlarm;
		}
		private bool IsVoltageInputLowActive() {
			return MyCANConverter.InInputVoltageLowAlarm;
		}
		private bool IsFanFailActive() {
			return MyCANConverter.InFanFailAlarm;
		}
		private bool IsCurrentLimitActive() {
			return MyCANConverter.InCurrentLimitAlarm;
		}
		private bool IsOverTemperatureActive() {
			return MyCANConverter.InOverTempFoldBackAlarm;
		}
		private bool IsTemperatureSensorFailActive() {
			return MyCANConverter.InTempSensorFailAlarm;
		}
		private bool IsSoftstartActive() {
			return MyCANConverter.InSoftstartAlarm;
		}
		private bool IsOutputCurrentLowActive() {
			return MyCANConverter.InOutputCurrentLowAlarm;
		}
		private bool IsCommsLostActive() {
			return MyCANConverter.InCommsLostAlarm;
		}
		private bool IsOutputFuseOpenActive() {
			return MyCANConverter.InOutputFuseOpenAlarm;
		}
		private bool IsVoltageInputFailActive() {
			return MyCANConverter.InInputVoltageFailAlarm;
		}
		private bool IsModuleFailActive() {
			return MyCANConverter.InModuleFailAlarm;
		}
		private bool IsOvpShutdownActive() {
			return MyCANConverter.InOvpShutdownAlarm;
		}
		private bool IsThermalShutdownActive() {
			return MyCANConverter.InThermalShutdownAlarm;
		}
		private bool IsInputVoltageShutdownActive() {
			return MyCANConverter.InInputVoltageFailAlarm;
		}
		private bool IsNoOutputPowerActive() {
			return MyCANConverter.InNoOutputPowerAlarm;
		}
		private bool IsStartupPendingActive() {
			return MyCANConverter.InStartupPendingAlarm;
		}
		private bool IsFuseVoltageInvalidActive() {
			return MyCANConverter.InFuseVoltageInvalidAlarm;
		}
		private bool IsAmbientTemperatureInvalidActive() {
			return MyCANConverter.InAmbientTempInvalidAlarm;
		}
		private bool IsOutputCurrentInvalidActive() {
			return MyCANConverter.InOutputCurrentInvalidAlarm;
		}
		private bool IsAuxiliaryInputActive() {
			return MyCANConverter.InAuxVoltageInvalidAlarm;
		}
		private bool IsHeatsinkTemperatureInvalidActive() {
			return MyCANConverter.InHeatsinkTempInvalidAlarm;
		}
		private bool IsInputVoltageInvalidActive() {
			return MyCANConverter.InInputVoltageInvalidAlarm;
		}
		private bool IsOutputVoltageInvalidActive() {
			return MyCANConverter.InOutputVoltageInvalidAlarm;
		}
		private bool IsFanFailShutdownActive() {
			return MyCANConverter.InFanFailShutdownAlarm;
		}
		private bool IsOutputVoltageFoldbackActive() {
			return MyCANConverter.OutputVoltageFoldbackAlarm;
		}
		private bool IsSubConverterNFailedActive() {
			return MyCANConverter.ScNFailedAlarm; 
		}
		#endregion

	}
}
