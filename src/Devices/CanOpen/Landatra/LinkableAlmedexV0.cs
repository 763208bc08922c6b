/*
 * Presents one ALMEDEX unit on the bus as monitoring elements: four alarms, nineteen data points
 * and seven commands, all built by InitWithoutIdShifts. Every reading is computed when it is
 * requested, through delegates that read _odFosc, and most of them decode single bits of the
 * OdFoscStatus word through the private bit properties at the end of the class. Commands go out
 * through _nodeFosc.SendBusCommand, addressed with Id. RefreshEnabledElement sets the Disabled
 * flag on every created element, so it must run after InitWithoutIdShifts or it dereferences null
 * fields.
 */
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;
using ZalmeMex.Entry;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
	public class LinkableAlmedexV0 : LinkableCollectionWithSameStartId
	{
		private readonly CompasGlobals _compasGlobals;
		/// <summary>
		/// Address of the unit. Each command carries it, and it also selects the never-disabled
		/// case in RefreshEnabledElement.
		/// </summary>
		public uint Id;
		public static readonly InternalStr LocalPowerEnabled;
		public static readonly InternalStr TrunkPowerEnabled;
		public static readonly InternalStr BranchCommunicationEnabled;
		public static readonly InternalStr LocalPowerDifferentialTripped;
		public static readonly InternalStr TrunkPowerDifferentialTripped;
		public static readonly InternalStr LocalPowerFuseTripped;
		public static readonly InternalStr TrunkPowerFuseTripped;
		public static readonly InternalStr BusVoltage;
		public static readonly InternalStr LocalCurrent;
		public static readonly InternalStr LocalDiffCurrent;
		public static readonly InternalStr TrunkCurrent;
		public static readonly InternalStr TrunkDiffCurrent;
		/// <summary>
		/// Source of every reading: the status word, the neighbourhood word and the voltage and
		/// current values read by the getter delegates.
		/// </summary>
		private NodeRpfsAlmedexV0.FoscOdEntries _odFosc;
		/// <summary>
		/// These public fields point at the same instances as _ed12 to _ed19, so disabling or
		/// changing one also affects the other.
		/// </summary>
		public ElementData EdStatus;
		public ElementData EdGraph;
		public ElementData EdBusVoltage;
		public ElementData EdBusVEarth;
		public ElementData EdCurrentLocal;
		public ElementData EdDiffCurrentLocal;
		public ElementData EdCurrentTrunk;
		public ElementData EdDiffCurrentTrunk;
		/// <summary>
		/// Labels for the seven command elements. Enable and disable are separate commands, not one
		/// toggled value.
		/// </summary>
		public static readonly InternalStr EnableLocalPower;
		public static readonly InternalStr DisableLocalPower;
		public static readonly InternalStr EnableTrunkPower;
		public static readonly InternalStr DisableTrunkPower;
		public static readonly InternalStr EnableBranchCommunication;
		public static readonly InternalStr DisableBranchCommunication;
		public static readonly InternalStr Almedex;
		public static readonly InternalStr AlmedexAll;
		/// <summary>
		/// Bus node that each command handler sends through.
		/// </summary>
		private NodeRpfsAlmedexV0 _nodeFosc;
		/// <summary>
		/// Private handles exist so that RefreshEnabledElement can reach every element it creates,
		/// including those without a public alias.
		/// </summary>
		private ElementData _ed1;
		private ElementData _ed2;
		private ElementData _ed3;
		private ElementData _ed4;
		private ElementData _ed5;
		private ElementData _ed6;
		private ElementData _ed7;
		private ElementData _ed8;
		private ElementData _ed9;
		private ElementData _ed10;
		private ElementData _ed11;
		private ElementData _ed12;
		private ElementData _ed13;
		private ElementData _ed14;
		private ElementData _ed15;
		private ElementData _ed16;
		private ElementData _ed17;
		private ElementData _ed18;
		private ElementData _ed19;
		private ElementAlarm _ea1;
		private ElementAlarm _ea2;
		private ElementAlarm _ea3;
		private ElementAlarm _ea4;
		/// <summary>
		/// Command elements, created with indexes 0 to 6 in InitWithoutIdShifts.
		/// </summary>
		private ElementControl _ec1;
		private ElementControl _ec2;
		private ElementControl _ec3;
		private ElementControl _ec4;
		private ElementControl _ec5;
		private ElementControl _ec6;
		private ElementControl _ec7;

		/// <summary>
		/// Builds every label once for the type, before any instance can use it in
		/// InitWithoutIdShifts.
		/// </summary>
		static LinkableAlmedexV0()
		{
			LocalPowerEnabled = InternalStr.New("Local Power Enabled");
			TrunkPowerEnabled = InternalStr.New("Trunk Power Enabled");
			BranchCommunicationEnabled = InternalStr.New("Branch Communication Enabled");
			LocalPowerDifferentialTripped = InternalStr.New("Local Power Differential Tripped");
			TrunkPowerDifferentialTripped = InternalStr.New("Trunk Power Differential Tripped");
			LocalPowerFuseTripped = InternalStr.New("Local Power Fuse Tripped");
			TrunkPowerFuseTripped = InternalStr.New("Trunk Power Fuse Tripped");
			BusVoltage = InternalStr.New("Bus Voltage");
			LocalCurrent = InternalStr.New("Local Current");
			LocalDiffCurrent = InternalStr.New("Local Differential Current");
			TrunkCurrent = InternalStr.New("Trunk Current");
			TrunkDiffCurrent = InternalStr.New("Trunk Differential Current");
			EnableLocalPower = InternalStr.New("Enable Local Power");
			DisableLocalPower = InternalStr.New("Disable Local Power");
			EnableTrunkPower = InternalStr.New("Enable Trunk Power");
			DisableTrunkPower = InternalStr.New("Disable Trunk Power");
			EnableBranchCommunication = InternalStr.New("Enable Branch Communication");
			DisableBranchCommunication = InternalStr.New("Disable Branch Communication");
			Almedex = InternalStr.New("ALMEDEX");
			AlmedexAll = InternalStr.New("ALMEDEX All");
		}

		/// <summary>
		/// Returns true unconditionally, without reading any status bit.
		/// </summary>
		public bool AlarmA() { return true; }

		/// <summary>
		/// Disables all thirty elements together when the status word reads zero. Unit 0 is exempt:
		/// its elements stay enabled even with a zero status.
		/// </summary>
		public void RefreshEnabledElement()
		{
			// Example: with status 0 and Id 5, everything is disabled. With status 0 and Id 0, the
			// next line clears dis, so nothing is disabled. Any nonzero status enables everything.
			bool dis = _odFosc.OdFoscStatus.Value == 0;
			if (Id == 0) dis = false;
			_ed1.Disabled = dis;
			_ed2.Disabled = dis;
			_ed3.Disabled = dis;
			_ed4.Disabled = dis;
			_ed5.Disabled = dis;
			_ed6.Disabled = dis;
			_ed7.Disabled = dis;
			_ed8.Disabled = dis;
			_ed9.Disabled = dis;
			_ed10.Disabled = dis;
			_ed11.Disabled = dis;
			_ed12.Disabled = dis;
			_ed13.Disabled = dis;
			_ed14.Disabled = dis;
			_ed15.Disabled = dis;
			_ed16.Disabled = dis;
			_ed17.Disabled = dis;
			_ed18.Disabled = dis;
			_ed19.Disabled = dis;
			_ea1.Disabled = dis;
			_ea2.Disabled = dis;
			_ea3.Disabled = dis;
			_ea4.Disabled = dis;
			_ec1.Disabled = dis;
			_ec2.Disabled = dis;
			_ec3.Disabled = dis;
			_ec4.Disabled = dis;
			_ec5.Disabled = dis;
			_ec6.Disabled = dis;
			_ec7.Disabled = dis;
		}

		protected override void InitWithoutIdShifts()
		{
			// Each alarm is tied to one status-bit check. The alarms use their own ids 1 to 4,
			// separate from the data sub-ids that start at 0 below.
			_ea1 = new ElementAlarm(this,
				1,
				LocalPowerDifferentialTripped,
				SomeEnum.SeverityType.Major,
				0,
				DiffTripLocal,
				"Local diff fuse has tripped"
				);
			_ea2 = new ElementAlarm(this,
				2,
				TrunkPowerDifferentialTripped,
				SomeEnum.SeverityType.Major,
				0,
				DiffTripTrunk,
				"Trunk diff fuse has tripped"
				);
			_ea3 = new ElementAlarm(this,
				3,
				LocalPowerFuseTripped,
				SomeEnum.SeverityType.Major,
				0,
				CurrentTripLocal,
				"Local fuse has tripped"
				);
			_ea4 = new ElementAlarm(this,
				4,
				TrunkPowerFuseTripped,
				SomeEnum.SeverityType.Major,
				0,
				CurrentTripTrunk,
				"Trunk fuse has tripped"
				);
			// Sub-ids come from creation order: _ed1 gets 0 and each later element pre-increments,
			// so _ed19 gets 18. Inserting or reordering an element shifts the id of every element
			// after it.
			uint subId = 0;
			// The first seven elements display a bool's ToString, which is "True" or "False". They
			// have no object getter, so they carry no numeric value.
			_ed1 = new ElementData(this,
				subId,
				LocalPowerEnabled,
				Unit.NoneBool,
				() => LocalOn.ToString(), //get
				null, //get object
				RecordMode.DisabledByDefault
				);
			_ed2 = new ElementData(this,
				++subId,
				TrunkPowerEnabled,
				Unit.NoneBool,
				() => TrunkOn.ToString(), //get
				null, //get object,
				RecordMode.DisabledByDefault
				);
			_ed3 = new ElementData(this,
				++subId,
				BranchCommunicationEnabled,
				Unit.NoneBool,
				() => SecondaryDataLinekOn.ToString(), //get
				null, //get object,
				RecordMode.DisabledByDefault
				);
			_ed4 = new ElementData(this,
				++subId,
				LocalPowerDifferentialTripped,
				Unit.NoneBool,
				() => DiffTripLocal().ToString(), //get
				null, //get object,
				RecordMode.DisabledByDefault
				);
			_ed5 = new ElementData(this,
				++subId,
				TrunkPowerDifferentialTripped,
				Unit.NoneBool,
				() => DiffTripTrunk().ToString(), //get
				null, //get object,
				RecordMode.DisabledByDefault
				);
			_ed6 = new ElementData(this,
				++subId,
				LocalPowerFuseTripped,
				Unit.NoneBool,
				() => CurrentTripLocal().ToString(), //get
				null, //get object,
				RecordMode.DisabledByDefault
				);
			_ed7 = new ElementData(this,
				++subId,
				TrunkPowerFuseTripped,
				Unit.NoneBool,
				() => CurrentTripTrunk().ToString(), //get
				null, //get object,
				RecordMode.DisabledByDefault
				);
			// A set input bit reads as "Open" with value 1, and a clear bit reads as "Closed" with
			// value 0. The status-bit elements from here back to _ed1 are recorded only when
			// enabled, while the readings below are recorded by default.
			_ed8 = new ElementData(this,
				++subId,
				StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 1),
				Unit.NoneNumber,
				() => (Digin1 ? "Open" : "Closed"),
				() => (Digin1 ? 1 : 0),
				RecordMode.DisabledByDefault,
				"The state of the digital input 1");
			_ed9 = new ElementData(this,
				++subId,
				StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 2),
				Unit.NoneNumber,
				() => (Digin2 ? "Open" : "Closed"),
				() => (Digin2 ? 1 : 0),
				RecordMode.DisabledByDefault,
				"The state of the digital input 2");
			_ed10 = new ElementData(this,
				++subId,
				StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 3),
				Unit.NoneNumber,
				() => (Digin3 ? "Open" : "Closed"),
				() => (Digin3 ? 1 : 0),
				RecordMode.DisabledByDefault,
				"The state of the digital input 3");
			_ed11 = new ElementData(this,
				++subId,
				StrPtrWithParams.New(CStr.CStrSensAct.DigitalInputX, 4),
				Unit.NoneNumber,
				() => (Digin4 ? "Open" : "Closed"),
				() => (Digin4 ? 1 : 0),
				RecordMode.DisabledByDefault,
				"The state of the digital input 4");
			// Shows the raw status word in hexadecimal. For example, 418 displays as "0x1A2",
			// which decodes to digital input 1, branch communication, local power on and a local
			// differential trip.
			_ed12 = EdStatus = new ElementData(this,
				++subId,
				CStr.CStrGeneric.StateRaw,
				Unit.None,
				() => ("0x" + _odFosc.OdFoscStatus.Value.ToString("X")),
				() => (_odFosc.OdFoscStatus.Value),
				RecordMode.EnabledByDefault,
				"The actual state");
			_ed13 = EdGraph = new ElementData(this,
				++subId,
				CStr.CStrGeneric.TreeInfo,
				Unit.None,
				() => ("0x" + _odFosc.OdFoscVinicity.Value.ToString("X")),
				() => (_odFosc.OdFoscVinicity.Value),
				RecordMode.EnabledByDefault,
				"The actual tree info");
			// Analog values are shown with one decimal using the shared number format. For
			// example, 381.46 displays as "381.5", while the object getter returns the unrounded
			// value.
			_ed14 = EdBusVoltage = new ElementData(this,
				++subId,
				BusVoltage,
				Unit.Volt,
				() => (_odFosc.VBus.ToString("F1", StringMgr.TheNumberFormat)),
				() => (_odFosc.VBus),
				RecordMode.EnabledByDefault,
				"The 380V DC bus voltage in volt."
				);
			_ed15 = EdBusVEarth = new ElementData(this,
				++subId,
				CStr.CStrGeneric.EarthVoltage,
				Unit.Volt,
				() => (_odFosc.VEarth.ToString("F1", StringMgr.TheNumberFormat)),
				() => (_odFosc.VEarth),
				RecordMode.EnabledByDefault,
				"The earth mid point"
				);
			_ed16 = EdCurrentLocal = new ElementData(this,
				++subId,
				LocalCurrent,
				Unit.Ampere,
				() => (_odFosc.CurrentLocal.ToString("F1", StringMgr.TheNumberFormat)),
				() => (_odFosc.CurrentLocal),
				RecordMode.EnabledByDefault,
				"Current 1"
				);
			// The trunk current takes the sub-id right after the local current. The two
			// differential currents follow, so the sub-ids run local, trunk, local diff, trunk
			// diff.
			_ed17 = EdCurrentTrunk = new ElementData(this,
				++subId,
				TrunkCurrent,
				Unit.Ampere,
				() => (_odFosc.CurrentTrunk.ToString("F1", StringMgr.TheNumberFormat)),
				() => (_odFosc.CurrentTrunk),
				RecordMode.EnabledByDefault,
				"Current 2"
				);
			// Differential currents are labelled in milliampere, while the plain currents above
			// use ampere.
			_ed18 = EdDiffCurrentLocal = new ElementData(this,
				++subId,
				LocalDiffCurrent,
				Unit.MilliAmpere,
				() => (_odFosc.CurrentDiffLocal.ToString("F1", StringMgr.TheNumberFormat)),
				() => (_odFosc.CurrentDiffLocal),
				RecordMode.EnabledByDefault,
				"Differential Current 1"
				);
			_ed19 = EdDiffCurrentTrunk = new ElementData(this,
				++subId,
				TrunkDiffCurrent,
				Unit.MilliAmpere,
				() => (_odFosc.CurrentDiffTrunk.ToString("F1", StringMgr.TheNumberFormat)),
				() => (_odFosc.CurrentDiffTrunk),
				RecordMode.EnabledByDefault,
				"Differential Current 2"
				);
			// Each handler ignores the supplied value, sends one fixed command to this unit and
			// reports CommandExecuting right away, without waiting for any reply from the device.
			_ec1 = ElementControl(0, EnableLocalPower, Group, Subgroup, value =>
			{
				// The byte cast keeps only the low 8 bits of Id. For example, Id 5 is sent as 5.
				_nodeFosc.SendBusCommand(NodeRpfsAlmedexV0.FoscCmd.Connect, (byte) Id, 0);
				return SomeEnum.SetValueCode.CommandExecuting;
			});
			_ec2 = ElementControl(1, DisableLocalPower, Group, Subgroup, value =>
			{
				_nodeFosc.SendBusCommand(NodeRpfsAlmedexV0.FoscCmd.Disconnect, (byte) Id, 0);
				return SomeEnum.SetValueCode.CommandExecuting;
			});
			_ec3 = ElementControl(2, EnableTrunkPower, Group, Subgroup, value =>
			{
				_nodeFosc.SendBusCommand(NodeRpfsAlmedexV0.FoscCmd.MsgMConnectMain, (byte) Id, 0);
				return SomeEnum.SetValueCode.CommandExecuting;
			});
			_ec4 = ElementControl(3, DisableTrunkPower, Group, Subgroup, value =>
			{
				_nodeFosc.SendBusCommand(NodeRpfsAlmedexV0.FoscCmd.MsgMDisconnectMain, (byte) Id, 0);
				return SomeEnum.SetValueCode.CommandExecuting;
			});
			_ec5 = ElementControl(4, EnableBranchCommunication, Group, Subgroup, value =>
			{
				_nodeFosc.SendBusCommand(NodeRpfsAlmedexV0.FoscCmd.MsgMConnectSlave, (byte) Id, 0);
				return SomeEnum.SetValueCode.CommandExecuting;
			});
			_ec6 = ElementControl(5, DisableBranchCommunication, Group, Subgroup, value =>
			{
				_nodeFosc.SendBusCommand(NodeRpfsAlmedexV0.FoscCmd.MsgMDisconnectSlave, (byte) Id, 0);
				return SomeEnum.SetValueCode.CommandExecuting;
			});
			// The generic Reset label is mapped to the reboot command.
			_ec7 = ElementControl(6, CStr.CStrGeneric.Reset, Group, Subgroup, value =>
			{
				_nodeFosc.SendBusCommand(NodeRpfsAlmedexV0.FoscCmd.MsgMReboot, (byte) Id, 0);
				return SomeEnum.SetValueCode.CommandExecuting;
			});
		}

		/// <summary>
		/// Status-word layout for the trip flags: 0x01 is trunk current trip, 0x02 local
		/// differential, 0x04 trunk differential and 0x08 local current trip. The alarms and _ed4
		/// to _ed7 share these checks.
		/// </summary>
		private bool DiffTripLocal() { return (_odFosc.OdFoscStatus.Value & 0x02) != 0; }
		private bool DiffTripTrunk() { return (_odFosc.OdFoscStatus.Value & 0x04) != 0; }
		private bool CurrentTripLocal() { return (_odFosc.OdFoscStatus.Value & 0x08) != 0; }
		private bool CurrentTripTrunk() { return (_odFosc.OdFoscStatus.Value & 0x01) != 0; }

		/// <summary>
		/// Bits 0x20, 0x40 and 0x80 report local power, trunk power and branch communication being
		/// on.
		/// </summary>
		private bool LocalOn { get { return (_odFosc.OdFoscStatus.Value & 0x20) != 0; } }
		private bool TrunkOn { get { return (_odFosc.OdFoscStatus.Value & 0x40) != 0; } }
		private bool SecondaryDataLinekOn { get { return (_odFosc.OdFoscStatus.Value & 0x80) != 0; } }

		/// <summary>
		/// Bits 0x100 to 0x800 carry digital inputs 1 to 4 in that order.
		/// </summary>
		private bool Digin1 { get { return (_odFosc.OdFoscStatus.Value & 0x100) != 0; } }
		private bool Digin2 { get { return (_odFosc.OdFoscStatus.Value & 0x200) != 0; } }
		private bool Digin3 { get { return (_odFosc.OdFoscStatus.Value & 0x400) != 0; } }
		private bool Digin4 { get { return (_odFosc.OdFoscStatus.Value & 0x800) != 0; } }
	}
}
