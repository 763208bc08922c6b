/*
 * Exposes one unit's status word, measurements and power commands as monitoring elements.
 * InitWithoutIdShifts builds four alarms, nineteen data elements and seven controls, each bound to
 * a private callback. The alarm and data callbacks read the shared _odFosc entries, mostly by
 * masking single bits of OdFoscStatus. The control callbacks send one command each through
 * _nodeFosc, addressed with Id. RefreshEnabledElement then switches all thirty elements on or off
 * together from that same status word, so it relies on InitWithoutIdShifts having filled the
 * element fields first.
 */
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;
using System;
using System.Runtime.CompilerServices;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    /// <summary>
    /// Element ids are numbered per category: alarms use 1 to 4, data elements 0 to 18 and controls
    /// 0 to 6.
    /// </summary>
    public class LinkableFosc : LinkableCollectionWithSameStartId
    {
        private readonly CompasGlobals _compasGlobals;

        /// <summary>
        /// Id serves two purposes: it is the address byte sent with every command, and it is the
        /// switch in RefreshEnabledElement, where 0 keeps the elements enabled whatever the status
        /// says.
        /// </summary>
        public uint Id;

        /// <summary>
        /// This is the source of every reading in this class; its status word drives the alarms,
        /// the boolean data elements and the enable state.
        /// </summary>
        private NodeRpfsAlmedex.FoscOdEntries _odFosc;

        // elements
        public ElementData EdStatus;
        /// <summary>
        /// These public fields, together with EdStatus, point at the same objects as _ed12 to _ed19
        /// through the chained assignments in InitWithoutIdShifts, so other code can reach those
        /// eight elements without the private fields.
        /// </summary>
        public ElementData EdGraph;
        public ElementData EdBusVoltage;
        public ElementData EdBusVEarth;
        public ElementData EdCurrentLocal;
        public ElementData EdDiffCurrentLocal;
        public ElementData EdCurrentTrunk;
        public ElementData EdDiffCurrentTrunk;
        /// <summary>
        /// This receives every control command; the handlers below only call SendBusCommand on it.
        /// </summary>
        private NodeRpfsAlmedex _nodeFosc;
        /// <summary>
        /// _ed1 to _ed19, _ea1 to _ea4 and _ec1 to _ec7 are each assigned once in
        /// InitWithoutIdShifts and are kept so RefreshEnabledElement can toggle them as a group.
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
        private ElementControl _ec1;
        private ElementControl _ec2;
        private ElementControl _ec3;
        private ElementControl _ec4;
        private ElementControl _ec5;
        private ElementControl _ec6;
        private ElementControl _ec7;

        // functions
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AlarmA()
        {
            return(true);
        }

        /// <summary>
        /// A status word of exactly 0 disables all thirty elements, and any nonzero word enables
        /// them. For example, status 0x10 with Id 5 enables them, status 0 with Id 5 disables them,
        /// and status 0 with Id 0 stays enabled because of the override below. The element fields
        /// are assigned only in InitWithoutIdShifts, so calling this before it would dereference
        /// null fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RefreshEnabledElement()
        {
            bool disabled = _odFosc.OdFoscStatus.Value == 0;

            // ########################################################
            // For the virtual FOSC of the sources keep the measurement elements always enabled
            // ########################################################
            if (Id== 0)
            {
                disabled = false;
            }
            // Every element created in InitWithoutIdShifts gets the same flag here; an element
            // added there must also be added to this list, or it will not follow the status word.
            _ed1.Disabled = disabled;
            _ed2.Disabled = disabled;
            _ed3.Disabled = disabled;
            _ed4.Disabled = disabled;
            _ed5.Disabled = disabled;
            _ed6.Disabled = disabled;
            _ed7.Disabled = disabled;
            _ed8.Disabled = disabled;
            _ed9.Disabled = disabled;
            _ed10.Disabled = disabled;
            _ed11.Disabled = disabled;
            _ed12.Disabled = disabled;
            _ed13.Disabled = disabled;
            _ed14.Disabled = disabled;
            _ed15.Disabled = disabled;
            _ed16.Disabled = disabled;
            _ed17.Disabled = disabled;
            _ed18.Disabled = disabled;
            _ed19.Disabled = disabled;
            _ea1.Disabled = disabled;
            _ea2.Disabled = disabled;
            _ea3.Disabled = disabled;
            _ea4.Disabled = disabled;
            _ec1.Disabled = disabled;
            _ec2.Disabled = disabled;
            _ec3.Disabled = disabled;
            _ec4.Disabled = disabled;
            _ec5.Disabled = disabled;
            _ec6.Disabled = disabled;
            _ec7.Disabled = disabled;


        }

        /// <summary>
        /// Creates the elements in three groups, and each group has its own id numbering. Callbacks
        /// are passed as method groups, so every reading is taken from _odFosc when the element
        /// asks for it, not when it is built.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            // Alarms
            //--------
            _ea1 = new ElementAlarm(this, 1, CstrSpecAlmedex.LocalPowerDifferentialTripped, SomeEnum.SeverityType.Major, 0,
                DiffTripLocal, "Local diff fuse has tripped");
            // Each alarm takes its condition as a delegate over the status word rather than a
            // stored flag, so the condition reflects the current status each time it is evaluated.
            _ea2 = new ElementAlarm(this, 2, CstrSpecAlmedex.TrunkPowerDifferentialTripped, SomeEnum.SeverityType.Major, 0,
                DiffTripTrunk, "Trunk diff fuse has tripped");
            _ea3 = new ElementAlarm(this, 3, CstrSpecAlmedex.LocalPowerFuseTripped, SomeEnum.SeverityType.Major, 0,
                CurrentTripLocal, "Local fuse has tripped");
            _ea4 = new ElementAlarm(this, 4, CstrSpecAlmedex.TrunkPowerFuseTripped, SomeEnum.SeverityType.Major, 0,
                CurrentTripTrunk, "Trunk fuse has tripped");


            // Data
            //-----

            uint offset = 0;

            // offset starts at 0, and each following element advances it with offset += 1 inside
            // the argument list. So _ed1 gets 0, _ed2 gets 1 and _ed19 gets 18; reordering these
            // lines or dropping one increment shifts the id of every element after it.
            _ed1 = new ElementData(this, offset, CstrSpecAlmedex.LocalPowerEnabled, SomeEnum.Unit.NoneBool, GetLocalOnText, null,
                RecordMode.DisabledByDefault);
            _ed2 = new ElementData(this, offset += 1, CstrSpecAlmedex.TrunkPowerEnabled, SomeEnum.Unit.NoneBool, GetTrunkOnText, null,
                RecordMode.DisabledByDefault);
            _ed3 = new ElementData(this, offset += 1, CstrSpecAlmedex.BranchCommunicationEnabled, SomeEnum.Unit.NoneBool,
                GetSecondaryDataLineOnText, null, RecordMode.DisabledByDefault);
            // _ed4 to _ed7 reuse the identifiers of _ea1 to _ea4 and call the same trip methods,
            // so each trip appears both as an alarm and as a True or False data value.
            _ed4 = new ElementData(this, offset += 1, CstrSpecAlmedex.LocalPowerDifferentialTripped,
                SomeEnum.Unit.NoneBool, GetDiffTripLocalText, null, RecordMode.DisabledByDefault);
            _ed5 = new ElementData(this, offset += 1, CstrSpecAlmedex.TrunkPowerDifferentialTripped,
                SomeEnum.Unit.NoneBool, GetDiffTripTrunkText, null, RecordMode.DisabledByDefault);
            _ed6 = new ElementData(this, offset += 1, CstrSpecAlmedex.LocalPowerFuseTripped, SomeEnum.Unit.NoneBool, GetCurrentTripLocalText, null,
                RecordMode.DisabledByDefault);
            _ed7 = new ElementData(this, offset += 1, CstrSpecAlmedex.TrunkPowerFuseTripped, SomeEnum.Unit.NoneBool, GetCurrentTripTrunkText, null,
                RecordMode.DisabledByDefault);
            // The digital inputs supply a value getter returning 1 or 0 beside their Open or
            // Closed text, whereas the seven boolean elements above pass null for the value getter
            // and supply text only.
            _ed8 = new ElementData(this, offset += 1, CstrSpecAlmedex.DigitalInpu1, SomeEnum.Unit.NoneNumber, GetDigin1Text, GetDigin1Value,
                RecordMode.DisabledByDefault, "The state of the digital input 1");
            _ed9 = new ElementData(this, offset += 1, CstrSpecAlmedex.DigitalInpu2, SomeEnum.Unit.NoneNumber, GetDigin2Text, GetDigin2Value,
                RecordMode.DisabledByDefault, "The state of the digital input 2");
            _ed10 = new ElementData(this, offset += 1, CstrSpecAlmedex.DigitalInpu3, SomeEnum.Unit.NoneNumber, GetDigin3Text, GetDigin3Value,
                RecordMode.DisabledByDefault, "The state of the digital input 3");
            _ed11 = new ElementData(this, offset += 1, CstrSpecAlmedex.DigitalInpu4, SomeEnum.Unit.NoneNumber, GetDigin4Text, GetDigin4Value,
                RecordMode.DisabledByDefault, "The state of the digital input 4");
            // From here on the elements are recorded by default, unlike the eleven above. Each is
            // also published through a public Ed field by chained assignment.
            _ed12 = EdStatus = new ElementData(this, offset += 1, CStrGeneric.StateRaw, SomeEnum.Unit.None, GetStatusText, GetStatusValue,
                RecordMode.EnabledByDefault, "The actual state");
            _ed13 = EdGraph = new ElementData(this, offset += 1, CstrSpecAlmedex.FoscXTree, SomeEnum.Unit.None, GetTreeText, GetTreeValue,
                RecordMode.EnabledByDefault, "The actual tree info");
            _ed14 = EdBusVoltage = new ElementData(this, offset += 1, CstrSpecAlmedex.BusVoltage, SomeEnum.Unit.Volt, GetBusVoltageText,
                GetBusVoltageValue, RecordMode.EnabledByDefault, "The 380V DC bus voltage in volt.");
            _ed15 = EdBusVEarth = new ElementData(this, offset += 1, CstrSpecAlmedex.EarthVoltage, SomeEnum.Unit.Volt, GetEarthVoltageText,
                GetEarthVoltageValue, RecordMode.EnabledByDefault, "The earth mid point");
            _ed16 = EdCurrentLocal = new ElementData(this, offset += 1, CstrSpecAlmedex.LocalCurrent, SomeEnum.Unit.Ampere, GetCurrentLocalText, GetCurrentLocalValue,RecordMode.EnabledByDefault, "Current 1");
            _ed17 = EdCurrentTrunk = new ElementData(this, offset += 1, CstrSpecAlmedex.TrunkCurrent, SomeEnum.Unit.Ampere, GetCurrentTrunkText, GetCurrentTrunkValue,RecordMode.EnabledByDefault, "Current 2");
            _ed18 = EdDiffCurrentLocal = new ElementData(this, offset += 1, CstrSpecAlmedex.LocalDiffCurrent, SomeEnum.Unit.mAmpere, GetDiffCurrentLocalText, GetDiffCurrentLocalValue, RecordMode.EnabledByDefault, "Differential Current 1");
            _ed19 = EdDiffCurrentTrunk = new ElementData(this, offset += 1, CstrSpecAlmedex.TrunkDiffCurrent, SomeEnum.Unit.mAmpere, GetDiffCurrentTrunkText, GetDiffCurrentTrunkValue, RecordMode.EnabledByDefault, "Differential Current 2");


            // Controls
            //---------
            _ec1 = ElementControl(0, CstrSpecAlmedex.EnableLocalPower, Group, Subgroup, OnEnableLocalPower);
            // Controls number from 0 independently of the data and alarms. Each passes Group and
            // Subgroup and a handler that sends one bus command for this Id.
            _ec2 = ElementControl(1, CstrSpecAlmedex.DisableLocalPower, Group, Subgroup, OnDisableLocalPower);
            _ec3 = ElementControl(2, CstrSpecAlmedex.EnableTrunkPower, Group, Subgroup, OnEnableTrunkPower);
            _ec4 = ElementControl(3, CstrSpecAlmedex.DisableTrunkPower, Group, Subgroup, OnDisableTrunkPower);
            _ec5 = ElementControl(4, CstrSpecAlmedex.EnableBranchCommunication, Group, Subgroup, OnEnableBranchCommunication);
            _ec6 = ElementControl(5, CstrSpecAlmedex.DisableBranchCommunication, Group, Subgroup, OnDisableBranchCommunication);
            _ec7 = ElementControl(6, CstrSpecAlmedex.Reset, Group, Subgroup, OnReset);

        }

        // functions

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DiffTripLocal()
        {
            // This is true when the StatusDifferential1 bit is set; the mask ignores every other
            // bit of the status word.
            return (_odFosc.OdFoscStatus.Value & (uint) NodeRpfsAlmedex.FoscFlags.StatusDifferential1) != 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool DiffTripTrunk()
        {
            return (_odFosc.OdFoscStatus.Value & (uint) NodeRpfsAlmedex.FoscFlags.StatusDifferential2) != 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CurrentTripLocal()
        {
            return (_odFosc.OdFoscStatus.Value & (uint) NodeRpfsAlmedex.FoscFlags.StatusCurrent2) != 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool CurrentTripTrunk()
        {
            return (_odFosc.OdFoscStatus.Value & (uint) NodeRpfsAlmedex.FoscFlags.StatusCurrent1) != 0;
        }

        /// <summary>
        /// The Cmd flags are read back from OdFoscStatus, the same word that holds the trip bits.
        /// So these report what the status says, not which command was last sent from this class.
        /// </summary>
        private bool LocalOn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (_odFosc.OdFoscStatus.Value & (uint) NodeRpfsAlmedex.FoscFlags.CmdLocalPower) != 0; }
        }

        private bool TrunkOn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (_odFosc.OdFoscStatus.Value & (uint) NodeRpfsAlmedex.FoscFlags.CmdTrunkPower) != 0; }
        }

        private bool SecondaryDataLinekOn
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (_odFosc.OdFoscStatus.Value & (uint) NodeRpfsAlmedex.FoscFlags.CmdInstallDataLine) != 0; }
        }

        /// <summary>
        /// Digin1 to Digin4 each test one DigIn bit; in the getters below, a set bit maps to the
        /// text Open and the value 1.
        /// </summary>
        private bool Digin1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (_odFosc.OdFoscStatus.Value & (uint) NodeRpfsAlmedex.FoscFlags.DigIn1) != 0; }
        }

        private bool Digin2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (_odFosc.OdFoscStatus.Value & (uint) NodeRpfsAlmedex.FoscFlags.DigIn2) != 0; }
        }

        private bool Digin3
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (_odFosc.OdFoscStatus.Value & (uint) NodeRpfsAlmedex.FoscFlags.DigIn3) != 0; }
        }

        private bool Digin4
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (_odFosc.OdFoscStatus.Value & (uint) NodeRpfsAlmedex.FoscFlags.DigIn4) != 0; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLocalOnText()
        {
            // Convert.ToString on a bool yields "True" or "False", which is the text shown by the
            // boolean elements _ed1 to _ed7.
            return Convert.ToString(LocalOn);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTrunkOnText()
        {
            return Convert.ToString(TrunkOn);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetSecondaryDataLineOnText()
        {
            return Convert.ToString(SecondaryDataLinekOn);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDiffTripLocalText()
        {
            return Convert.ToString(DiffTripLocal());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDiffTripTrunkText()
        {
            return Convert.ToString(DiffTripTrunk());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCurrentTripLocalText()
        {
            return Convert.ToString(CurrentTripLocal());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCurrentTripTrunkText()
        {
            return Convert.ToString(CurrentTripTrunk());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigin1Text()
        {
            // A set bit reads as Open and a clear bit as Closed.
            return Digin1 ? "Open" : "Closed";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDigin1Value()
        {
            // This returns a boxed int, so consumers of the value see 1 or 0 rather than a bool.
            return Digin1 ? 1 : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigin2Text()
        {
            return Digin2 ? "Open" : "Closed";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDigin2Value()
        {
            return Digin2 ? 1 : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigin3Text()
        {
            return Digin3 ? "Open" : "Closed";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDigin3Value()
        {
            return Digin3 ? 1 : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDigin4Text()
        {
            return Digin4 ? "Open" : "Closed";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDigin4Value()
        {
            return Digin4 ? 1 : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetStatusText()
        {
            // The status is formatted as uppercase hex without padding; for example, a status of
            // 26 gives "0x1A" and a status of 0 gives "0x0".
            return "0x" + _odFosc.OdFoscStatus.Value.ToString("X");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetStatusValue()
        {
            // The raw word is returned boxed in its stored type, while the text form above is hex.
            return _odFosc.OdFoscStatus.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetTreeText()
        {
            // This uses the same unpadded hex form as the status text, but built from
            // OdFoscVinicity.
            return "0x" + _odFosc.OdFoscVinicity.Value.ToString("X");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetTreeValue()
        {
            return _odFosc.OdFoscVinicity.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBusVoltageText()
        {
            // F1 rounds to one decimal using StringMgr.TheNumberFormat as the format provider; for
            // example, 379.96 gives "380.0", while the value getter below keeps full precision.
            return _odFosc.VBus.ToString("F1", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetBusVoltageValue()
        {
            return _odFosc.VBus;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetEarthVoltageText()
        {
            return _odFosc.VEarth.ToString("F1", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetEarthVoltageValue()
        {
            return _odFosc.VEarth;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCurrentLocalText()
        {
            // The currents use the same F1 text format. The differential currents below are
            // formatted the same way, although their elements are declared in mAmpere and these in
            // Ampere.
            return _odFosc.CurrentLocal.ToString("F1", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetCurrentLocalValue()
        {
            return _odFosc.CurrentLocal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCurrentTrunkText()
        {
            return _odFosc.CurrentTrunk.ToString("F1", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetCurrentTrunkValue()
        {
            return _odFosc.CurrentTrunk;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDiffCurrentLocalText()
        {
            return _odFosc.CurrentDiffLocal.ToString("F1", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDiffCurrentLocalValue()
        {
            return _odFosc.CurrentDiffLocal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDiffCurrentTrunkText()
        {
            return _odFosc.CurrentDiffTrunk.ToString("F1", StringMgr.TheNumberFormat);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetDiffCurrentTrunkValue()
        {
            return _odFosc.CurrentDiffTrunk;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode OnEnableLocalPower(string value)
        {
            // The value string is ignored. Id is sent as a byte, so only ids from 0 to 255 reach
            // the bus unchanged.
            _nodeFosc.SendBusCommand(NodeRpfsAlmedex.FoscCmd.Connect, (byte) Id);
            // CommandExecuting is returned as soon as SendBusCommand returns, without checking any
            // outcome; every handler below follows the same pattern.
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode OnDisableLocalPower(string value)
        {
            // Disabling local power sends Disconnect for the same Id as the enable handler.
            _nodeFosc.SendBusCommand(NodeRpfsAlmedex.FoscCmd.Disconnect, (byte) Id);
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode OnEnableTrunkPower(string value)
        {
            // Trunk and branch commands use the MsgM command set, whereas local power uses Connect
            // and Disconnect; each enable has a matching disable handler.
            _nodeFosc.SendBusCommand(NodeRpfsAlmedex.FoscCmd.MsgMConnectMain, (byte) Id);
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode OnDisableTrunkPower(string value)
        {
            _nodeFosc.SendBusCommand(NodeRpfsAlmedex.FoscCmd.MsgMDisconnectMain, (byte) Id);
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode OnEnableBranchCommunication(string value)
        {
            // Enabling branch communication sends MsgMConnectSlave; its state is read back through
            // the CmdInstallDataLine bit shown by _ed3.
            _nodeFosc.SendBusCommand(NodeRpfsAlmedex.FoscCmd.MsgMConnectSlave, (byte) Id);
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode OnDisableBranchCommunication(string value)
        {
            _nodeFosc.SendBusCommand(NodeRpfsAlmedex.FoscCmd.MsgMDisconnectSlave, (byte) Id);
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode OnReset(string value)
        {
            // Reset sends MsgMReboot for this Id and, like the other handlers, ignores its
            // argument.
            _nodeFosc.SendBusCommand(NodeRpfsAlmedex.FoscCmd.MsgMReboot, (byte) Id);
            return SomeEnum.SetValueCode.CommandExecuting;
        }
    }
}
