/*
 * Exposes one fosc unit of an Almedex node as monitoring elements, controls and alarms, reading
 * everything through the object-dictionary entries selected by Id. InitWithoutIdShifts registers
 * the elements. Most of them are bound to delegates in this class, so values are read live from
 * the node's entries each time they are evaluated. GetState compares the output types the node
 * detected with the types configured in _almedexConfig, and IsAvailable uses the same check. The
 * status word is split into bit fields by the private properties. The enable and disable controls
 * route to the trunk or local output command, depending on the output's trunk flag.
 */
#region Using Directives

using System;
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

#endregion

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    /// <summary>
    /// This class handles the fosc v2
    /// </summary>
    public class LinkableFoscV2 : LinkableCollectionWithSameStartId
    {
        #region Local variable

        private readonly CompasGlobals _compasGlobals;
        /// <summary>
        /// Key into NodeAlmedex.FosOdEntries. Every read of SubOdAlmedexEntries uses it, so it must
        /// select an existing entry before InitWithoutIdShifts or any state, control or status
        /// getter runs.
        /// </summary>
        public uint Id; // The id of the fosc

        private NodeRpfsAlmedexV2.FoscOdEntries SubOdAlmedexEntries
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Looked up again on every access rather than cached, so each element and rule
                // reads the entry that the proxy's current node holds for Id at that moment.
                return NodeAlmedex.FosOdEntries[Id];
            }
        }

        /// <summary>
        /// Comma-separated configured output types, one token per output in output order, for
        /// example "L,T" for a local output 1 and a trunk output 2; read by GetOutCf.
        /// </summary>
        private IEntryString _almedexConfig;

        private NodeRpfsAlmedexV2 NodeAlmedex
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Resolved through the proxy on every access, so the node is never held by this
                // class.
                return _proxyRemDcAlmedex.NodeAlmedex;
            }
        }

        private ProxyRemoteDcSystemAlmedex _proxyRemDcAlmedex;
        #endregion
        #region Available

        /// <summary>
        /// Return the configured type of an output
        /// </summary>
        /// <returns>The configured output type</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private NodeRpfsAlmedexV2.FoscOdEntries.OutputType GetOutCf(uint id)
        {
            // id is 1-based (1 or 2); anything above 2 is reported as Error instead of indexing
            // the split config.
            if(id > 2)
            {
                return NodeRpfsAlmedexV2.FoscOdEntries.OutputType.Error;
            }
            // The config string is split again on every call, so a changed configuration is seen
            // at the next state evaluation.
            var split = _almedexConfig.Value.Split(',');
            // Exactly two tokens are required: "L" alone or "L,T,U" both give Error for every
            // output.
            if(split.Length != 2)
            {
                return NodeRpfsAlmedexV2.FoscOdEntries.OutputType.Error;
            }
            // id - 1 turns the 1-based output number into the token index; the string comparison
            // is case-sensitive.
            if (split[id - 1] == "L")
            {
                return NodeRpfsAlmedexV2.FoscOdEntries.OutputType.Local;
            }
            if (split[id - 1] == "U")
            {
                return NodeRpfsAlmedexV2.FoscOdEntries.OutputType.NotConnected;
            }
            // Any token other than "L" or "U" counts as Trunk, so "T", " L" with a leading space,
            // or "x" all configure a trunk.
            return NodeRpfsAlmedexV2.FoscOdEntries.OutputType.Trunk;
        }

        /// <summary>
        /// Check if the fosc is available for polling
        /// </summary>
        /// <returns>Return true if the fosc is there, false if not</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsAvailable()
        {
            // Only an SDO abort on the bus voltage makes the fosc unavailable; a type mismatch
            // ("Error") still counts as available.
            return GetState() != "NotPresent";
        }
        #endregion
        #region Init elements

        /// <summary>
        /// Supplies the text shown by the state element (id 10) and read by GetRuleFail for the
        /// global failure alarm; it is assigned outside this class.
        /// </summary>
        public EntStringDelegate NodeState;

        /// <summary>
        /// Return the state of the fosc in the system
        /// </summary>
        /// <returns>The actual state</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetState()
        {
            // A non-zero abort code on the bus voltage read is checked first, so a missing unit
            // reports NotPresent even if the output types would also mismatch.
            if (SubOdAlmedexEntries.OdVbusInputVoltage.SdoAbortErrorCode != 0)
            {
                // an abort code means the bus voltage is not available
                return "NotPresent";
            }

            // Compares the detected type of outputs 0 and 1 with config tokens 1 and 2. For
            // example, with config "L,T", a detected Local on output 0 and Trunk on output 1 gives
            // "Ok", while Trunk on output 0 returns "Error" at once.
            for (uint i = 0; i < 2; ++i)
            {
                if (SubOdAlmedexEntries.Outputs[i].EntOutputType.Value != GetOutCf(i + 1))
                {
                    return "Error";
                }
            }

            return "Ok";
        }

        /// <summary>
        /// Initialise elements without id shifts.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            // Data, description, alarm and control ids are fixed numbers in this method; the
            // per-output ids are derived from elementId in the loop below.
            ElemData(10, CStrGeneric.State, SomeEnum.Unit.None, NodeState, RecordMode.DisabledByDefault,
                "The actual state").AddInDashboard();

            // The raw status
            new ElementData(this, 20, CStrGeneric.StateRaw, SomeEnum.Unit.None,
                new EntryDelegates.MyGetDelegate(GetRawValue), new EntryDelegates.MyGetObjectDelegate(GetRawValueObject),
                RecordMode.DisabledByDefault, "The actual state") { InDashboard = true };

            // The tree info
            new ElementData(this, 21, CstrSpecAlmedex.FoscXTree, SomeEnum.Unit.None,
                new EntryDelegates.MyGetDelegate(GetTreeValue), new EntryDelegates.MyGetObjectDelegate(GetTreeValueObject),
                RecordMode.DisabledByDefault, "The actual tree info");

            // Product info
            new ElementDescription(this, 41, CStrGeneric.Firmware, CStrGeneral.ProductInfo, null,
                SubOdAlmedexEntries.OdFwVersion, "Firmware Version");
            new ElementDescription(this, 42, CStrGeneric.Fpga, CStrGeneral.ProductInfo, null,
                SubOdAlmedexEntries.OdFpgaVersion, "Fpga Version");
            new ElementDescription(this, 43, CStrGeneric.SerialNumber, CStrGeneral.ProductInfo, null,
                SubOdAlmedexEntries.OdSerial, "Serial");

            // Input measurements
            ElemData(30, CStrGeneric.Voltage, CStrGeneric.Input, null, SomeEnum.Unit.Volt,
                SubOdAlmedexEntries.OdVbusInputVoltage, RecordMode.DisabledByDefault, "The 380V DC bus voltage in volt.").AddInDashboard();
            ElemData(31, CStrGeneric.Current, CStrGeneric.Input, null, SomeEnum.Unit.Ampere,
                SubOdAlmedexEntries.EntTotalCurrent, RecordMode.DisabledByDefault, "").AddInDashboard();
            ElemData(32, CStrGeneric.Power, CStrGeneric.Input, null, SomeEnum.Unit.Watt,
                SubOdAlmedexEntries.EntTotalPower, RecordMode.EnabledByDefault, "").AddInDashboard();
            ElemData(35, CstrSpecAlmedex.EarthVoltage, CStrGeneric.Input, null, SomeEnum.Unit.Volt,
                SubOdAlmedexEntries.OdVearth, RecordMode.DisabledByDefault, "The earth mid point");

            // Global failure
            ElemAlarm(10, CStrGeneric.Failure, CStrGeneric.Global, null, SomeEnum.SeverityType.Major,
                new EntryDelegates.ActivationRules(GetRuleFail), "");

            // Base id for the first output's block; each output's ids are offsets from it (+1 to
            // +5, +10 to +14, +16), so output 1 uses 41 to 56.
            var elementId = 40u;
            // 1-based output number, used for the "Output N" prefix and for choosing the control
            // handlers.
            var outputId = 1;
            foreach (var output in SubOdAlmedexEntries.Outputs)
            {
                // Declared inside the loop so every output gets its own prefix, elements and
                // rules.
                IStrPtr prefix;
                ElementData enableElem;
                // Both rules start as null on each iteration, so the ?? always builds a new
                // lambda. Since C# 5 each foreach iteration has its own output variable, so each
                // output's alarm reads that output's tripped flags, not the last output's.
                EntryDelegates.ActivationRules ruleTripAc = null;
                EntryDelegates.ActivationRules ruleDiffAc = null;
                #region Bindings

                // Names are grouped per output, for example "Output 2" for the second pass.
                prefix = InternalStr.New($"Output {outputId}");

                // The voltage DC
                enableElem = new ElementData(this, elementId + 1, CStrGeneric.Voltage, prefix, CStrGeneric.Measurements,
                    SomeEnum.Unit.Volt, output.OdVbus, RecordMode.DisabledByDefault, "Voltage")
                {
                    InDashboard = true
                };

                // The current
                var currElem = new ElementData(this, elementId + 2, CStrGeneric.Current, prefix, CStrGeneric.Measurements,
                    SomeEnum.Unit.Ampere, output.OdIdc, RecordMode.DisabledByDefault, "Current") { InDashboard = true };

                // The power
                var poweElem = new ElementData(this, elementId + 3, CStrGeneric.Power, prefix, CStrGeneric.Measurements,
                    SomeEnum.Unit.Watt, output.EntPower, RecordMode.EnabledByDefault, "Power") { InDashboard = true };

                // Differential current
                new ElementData(this, elementId + 4, CStrGeneric.DifferentialCurrent, prefix, CStrGeneric.Measurements,
                    SomeEnum.Unit.mAmpere, output.OdIdiff, RecordMode.DisabledByDefault, "Differential Current");

                // The output temperature
                new ElementData(this, elementId + 5, CStrGeneric.Temperature, prefix, CStrGeneric.Measurements,
                    SomeEnum.Unit.DegreeCelcius, output.OdTemperature, RecordMode.DisabledByDefault, "Temperature");

                // The output type (L, T)
                new ElementData(this, elementId + 10, InternalStr.New("Detected Type"), prefix, CStrGeneric.State,
                    SomeEnum.Unit.Enumerated, output.EntOutputType, RecordMode.DisabledByDefault, "");

                // Is the output enabled
                new ElementData(this, elementId + 11, CStrGeneric.Enabled, prefix, CStrGeneric.State,
                    SomeEnum.Unit.NoneBool, output.EntEnabled, RecordMode.DisabledByDefault, "");

                // Has the over current tripped
                new ElementData(this, elementId + 12, CStrGeneric.TrippedOverCurrent, prefix, CStrGeneric.State,
                    SomeEnum.Unit.NoneBool, output.CurTripped, RecordMode.DisabledByDefault, "");

                // Has the differential current tripped
                new ElementData(this, elementId + 13, CStrGeneric.TrippedDifferentialCurrent, prefix, CStrGeneric.State,
                    SomeEnum.Unit.NoneBool, output.CurDiffTripped, RecordMode.DisabledByDefault, "");

                // Is it a trunk
                new ElementData(this, elementId + 14, InternalStr.New("Is Trunk"), prefix, CStrGeneric.State,
                    SomeEnum.Unit.NoneBool, output.EntIsTrunk, RecordMode.DisabledByDefault, "");

                // Is there continuity
                 new ElementData(this, elementId + 16, InternalStr.New("Continuity OK"), prefix, CStrGeneric.State,
                    SomeEnum.Unit.NoneBool, output.EntContinuityOk, RecordMode.DisabledByDefault, "");

                #endregion
                #region Alarms
                // Soft fuse tripped
                new ElementAlarm(this, elementId + 2, CStrGeneric.TrippedOverCurrent, prefix, null, SomeEnum.SeverityType.Major, 0, ruleTripAc ?? (ruleTripAc = () => output.CurTripped.Value), "Soft fuse has tripped");

                // Soft differential tripped
                new ElementAlarm(this, elementId + 3, CStrGeneric.TrippedDifferentialCurrent, prefix, null, SomeEnum.SeverityType.Major, 0, ruleDiffAc ?? (ruleDiffAc = () => output.CurDiffTripped.Value), "Soft differential tripped");

                #endregion
                #region Controls
                // Only outputId 2 switches to the second output's handlers; every other output
                // number is bound to the handlers for output index 0.
                var onFunc = new ElementControl.ControlFunction(SetOutput1On);
                if (outputId == 2)
                {
                    // To give an other function to the bind
                    onFunc = new ElementControl.ControlFunction(SetOutput2On);
                }
                // The enable control takes id elementId + 1, for example 41 for output 1 and 61
                // for output 2.
                ElementControl(elementId + 1, CStrGeneric.Enable,
                    prefix, null, onFunc, "Enable the Output if not already", null).AddInDashboard();

                // Same selection as for enable, so outputs 1 and 2 each get the disable handler
                // for their own index.
                var offFunc = new ElementControl.ControlFunction(SetOutput1Off);
                if (outputId == 2)
                {
                    // To give an other function to the bind
                    offFunc = new ElementControl.ControlFunction(SetOutput2Off);
                }
                // The disable control takes id elementId + 2, for example 42 for output 1 and 62
                // for output 2.
                ElementControl(elementId + 2, CStrGeneric.Disable,
                    prefix, null, offFunc, "Disable the Output if not already", null).AddInDashboard();
                #endregion

                // Advances the number used in the prefix and in the handler choice.
                ++outputId;
                // Steps the id block by 20, so output 2's elements start at 60 and its current
                // element is 62.
                elementId += 20;
            }
        }

        #endregion
        #region Binding/controls
        /// <summary>
        /// Enable the soft output
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ZalmeMex.Elements.SomeEnum.SetValueCode SetOutput1On(string val)
        {
            // The argument is ignored. The output's current trunk flag decides whether the trunk
            // or the local enable command is issued for output index 0.
            if(SubOdAlmedexEntries.Outputs[0].EntIsTrunk.Value)
            {
                SubOdAlmedexEntries.SetOutputTrunk(0, true);
            }
            else
            {
                SubOdAlmedexEntries.SetOutputLocal(0, true);
            }
            // Returned right after the command is issued; nothing here waits for or checks the
            // node's response.
            return SomeEnum.SetValueCode.CommandExecuting;
        }
        /// <summary>
        /// Enable the soft output
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ZalmeMex.Elements.SomeEnum.SetValueCode SetOutput2On(string val)
        {
            // Same as SetOutput1On, but for output index 1.
            if(SubOdAlmedexEntries.Outputs[1].EntIsTrunk.Value)
            {
                SubOdAlmedexEntries.SetOutputTrunk(1, true);
            }
            else
            {
                SubOdAlmedexEntries.SetOutputLocal(1, true);
            }
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        /// <summary>
        /// Disable the soft output
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ZalmeMex.Elements.SomeEnum.SetValueCode SetOutput1Off(string val)
        {
            // The trunk flag again picks the command; false requests the output off.
            if(SubOdAlmedexEntries.Outputs[0].EntIsTrunk.Value)
            {
                SubOdAlmedexEntries.SetOutputTrunk(0, false);
            }
            else
            {
                SubOdAlmedexEntries.SetOutputLocal(0, false);
            }
            return SomeEnum.SetValueCode.CommandExecuting;
        }
        /// <summary>
        /// Disable the soft output
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ZalmeMex.Elements.SomeEnum.SetValueCode SetOutput2Off(string val)
        {
            // Disable for output index 1, with the same trunk or local choice.
            if(SubOdAlmedexEntries.Outputs[1].EntIsTrunk.Value)
            {
                SubOdAlmedexEntries.SetOutputTrunk(1, false);
            }
            else
            {
                SubOdAlmedexEntries.SetOutputLocal(1, false);
            }
            return SomeEnum.SetValueCode.CommandExecuting;
        }
        #endregion

        #region Bindings fosc status

        /// <summary>
        /// The Fosc Status was updated
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool Updated()
        {
            // Bit 0 of the status word is the update flag.
            return (SubOdAlmedexEntries.OdFoscStatus.Value & (1 << 0)) != 0; // Bit update
        }

        private uint InternalErrorOut1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // The shift of 13 skips bit 0 and the next 4 + 8 bits, so this returns bits 13 to
                // 15 as 0 to 7. For example, status 0xA000 has bits 15 and 13 set, and (0xA000 >>
                // 13) & 7 = 5.
                uint res = (SubOdAlmedexEntries.OdFoscStatus.Value >> (1 + 4 + 8)) & 0x07; // Get the 3 bits 
                return res;
            }
        }

        private uint InternalErrorOut2
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Shift of 16, so this returns bits 16 to 18, directly above the output 1 error
                // field.
                return (SubOdAlmedexEntries.OdFoscStatus.Value >> (1 + 4 + 8 + 3)) & 0x07; // Get the 3 bits 
            }
        }

        private bool ContinuityOut1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Bit 19 is the continuity flag of output 1; for example, status 0x80000 gives
                // true.
                return (SubOdAlmedexEntries.OdFoscStatus.Value & (1 << (1 + 4 + 8 + 3 + 3))) != 0; // Bit output 1
            }
        }

        private bool ContinuityOut2
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Bit 20 is the continuity flag of output 2.
                return (SubOdAlmedexEntries.OdFoscStatus.Value & (1 << (1 + 4 + 8 + 3 + 3 + 1))) != 0; // Bit output 2
            }
        }

        private bool RestartOnGoingOut1
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Bit 21 is the restart-in-progress flag of output 1.
                return (SubOdAlmedexEntries.OdFoscStatus.Value & (1 << (1 + 4 + 8 + 3 + 3 + 1 + 1))) != 0; // Bit output 1
            }
        }

        private bool RestartOnGoingOut2
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Bit 22 is the restart-in-progress flag of output 2.
                return (SubOdAlmedexEntries.OdFoscStatus.Value & (1 << (1 + 4 + 8 + 3 + 3 + 1 + 1 + 1))) != 0;
                // Bit output 2
            }
        }

        #endregion
        #region Get/set methods

        /// <summary>
        /// Get the raw value
        /// </summary>
        /// <returns>The raw value in hexa</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetRawValue()
        {
            // Uppercase hex with no leading zeros, so a status of 0x00080000 is shown as "0x80000"
            // and 42 as "0x2A".
            return "0x" + SubOdAlmedexEntries.OdFoscStatus.Value.ToString("X");
        }

        /// <summary>
        /// Get the raw value object
        /// </summary>
        /// <returns>Get the raw value object</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private object GetRawValueObject()
        {
            // The same status value as GetRawValue, returned unformatted as an object for the
            // element's object getter.
            return SubOdAlmedexEntries.OdFoscStatus.Value;
        }

        /// <summary>
        /// Get the tree value
        /// </summary>
        /// <returns>The tree value in hexa</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetTreeValue()
        {
            // Formatted the same way as the raw status, from the OdFoscVinicity entry.
            return "0x" + SubOdAlmedexEntries.OdFoscVinicity.Value.ToString("X");
        }

        /// <summary>
        /// Get the tree value object
        /// </summary>
        /// <returns>Get the tree value object</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private object GetTreeValueObject()
        {
            // The unformatted OdFoscVinicity value, returned as an object for the tree element.
            return SubOdAlmedexEntries.OdFoscVinicity.Value;
        }

        #endregion

        #region Alarm code
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool GetRuleFail()
        {
            // The alarm is active for any NodeState text other than exactly "Ok"; string != is
            // ordinal and case-sensitive, so "ok" also raises it.
            return NodeState.Value != "Ok";
        }
        #endregion

    }
}
