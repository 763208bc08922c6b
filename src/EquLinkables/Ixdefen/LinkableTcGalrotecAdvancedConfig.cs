using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables;
using ZalmeMex.Equipments;
using ZalmeMex.Strings;
using ZalmeMex.Collections;
using ZalmeMex.Features.Strings;
using ZalmeMex.CanOpen.Nodes;

// ReSharper disable once CheckNamespace
namespace ZalmeMex.EquLinkables.Ixdefen
{
    /// <summary>
    /// LinkableTcGalrotecAdvancedConfig : access advanced configuration of the TC equipment.
    /// </summary>
    public class LinkableTcGalrotecAdvancedConfig : LinkableCollectionWithSameStartId
    {
        /// <summary>
        /// Threshold OvervoltageA.
        /// </summary>
        public readonly EntUintCf ThresholdOvervoltageA;
        /// <summary>
        /// Threshold CriticalC.
        /// </summary>
        public readonly EntUintCf ThresholdCriticalC;
        /// <summary>
        /// Threshold busTC.
        /// </summary>
        public readonly EntUintCf ThresholdTcBusy;

        /// <summary>
        ///  Static array of available sources.
        /// </summary>
        private static readonly string[] ArrFreeOccupiedSources = new[] { "ADIO7", "Voltage Threshold", "None" };
        /// <summary>
        /// Free-Occupied Sources.
        /// </summary>
        public enum FreeOccupiedSource
        {
            /// <summary>
            /// The order of the members must match ArrFreeOccupiedSources and the strings that
            /// SetFreeOccupiedSource accepts.
            /// </summary>
            ADIO7,
            VoltageThreshold,
            None
        }
        /// <summary>
        /// Free-Occupied Source Management: Voltage threshold or just binary inputs.
        /// </summary>
        public FreeOccupiedSource TheFreeOccupiedSource;
        /// <summary>
        /// Threshold Free-Occupied Source. 
        /// <para>Obviously only relevant in case of threshold usage.</para>
        /// </summary>
        public readonly EntUintCf ThresholdFreeOccupiedStatus;

        /// <summary>
        /// The someone who gives the configuration of Overvoltage threshold.
        /// </summary>
        public ElementConfig EcA;
        /// <summary>
        /// The someone who gives the configuration of Critical threshold.
        /// </summary>
        public ElementConfig EcC;
        /// <summary>
        /// The someone who gives the configuration of TC busy.
        /// </summary>
        public ElementConfig EcBusy;
        /// <summary>
        /// Config element for the free-occupied source choice; when it changes,
        /// EnableDisableElements is run so the threshold element follows the new choice.
        /// </summary>
        public ElementConfig EcFreeOccupiedSource;
        /// <summary>
        /// The someone who gives the configuration voltage threshold for free-occupied status.
        /// </summary>
        public ElementConfig EcThresholdFreeOccupiedStatus;

        /// <summary>
        /// Shared by the ADIO SP0151 nodes (NodeExtensionAdioSp0151.AdvTcConfig); the thresholds start
        /// at 0 mV and the free/occupied status comes from the ADIO7.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LinkableTcGalrotecAdvancedConfig(NodeExtensionAdioSp0151 node)
            : base(CStr.Specific.TrackCircuitsAlarmConfiguration, CStr.Gen.Empty)
        {
            ThresholdOvervoltageA = new EntUintCf(0, 0, uint.MaxValue);
            ThresholdCriticalC = new EntUintCf(0, 0, uint.MaxValue);
            ThresholdTcBusy = new EntUintCf(0, 0, uint.MaxValue);
            ThresholdFreeOccupiedStatus = new EntUintCf(0, 0, uint.MaxValue);
        }

        /// <summary>
        /// Free occupied sources
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string[] FreeOccupiedSources()
        {
            // The shared static array itself is returned, so a caller that changes it would change
            // the choice list for every instance.
            return ArrFreeOccupiedSources;
        }

        /// <summary>
        /// Display Free occupied
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string FreeOccupiedSourceToString()
        {
            switch (TheFreeOccupiedSource)
            {
                // These strings must be the same as the array entries and as the values tested in
                // SetFreeOccupiedSource, or the selected value will not match a choice.
                case FreeOccupiedSource.ADIO7:
                    return "ADIO7";
                case FreeOccupiedSource.VoltageThreshold:
                    return "Voltage Threshold";
                // Any value outside the enum is shown as "None".
                default:
                    return "None";
            }
        }

        /// <summary>
        /// Enable Or Disable the occupied status
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void EnableDisableElements()
        {
            // The guard covers calls made before InitWithoutIdShifts has created the threshold
            // element.
            if (EcThresholdFreeOccupiedStatus == null) return;
            //Enable Or disable the EcThresholdFreeOccupiedStatus
            EcThresholdFreeOccupiedStatus.Disabled = (TheFreeOccupiedSource != FreeOccupiedSource.VoltageThreshold);
        }

        /// <summary>
        /// The init method, without any shift.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void InitWithoutIdShifts()
        {
            EcA = new ElementConfig(this, 0, StrPtr.New("Threshold Overvoltage (A)"), SomeEnum.Unit.mVolt, ThresholdOvervoltageA, string.Empty);
            EcC = new ElementConfig(this, 1, StrPtr.New("Threshold Critical (C)"), SomeEnum.Unit.mVolt, ThresholdCriticalC, string.Empty);
            EcBusy = new ElementConfig(this, 2, StrPtr.New("Threshold TC Busy"), SomeEnum.Unit.mVolt, ThresholdTcBusy, string.Empty);
            // Index 5 follows index 2 with a gap; indexes 3 and 4 are not used here.
            // ImpactOtherElements is set because changing this value enables or disables the
            // threshold element.
            EcFreeOccupiedSource = new ElementConfig(this, 5, StrPtr.New("Free-Occupied Status Source"), SomeEnum.Unit.NoneString, FreeOccupiedSourceToString, SetFreeOccupiedSource,
                "The data source of the occupied status: We use ADIO7 inputs or a voltage threshold or we disable the status.", string.Empty)
            {
                GetArrayOfChoices = FreeOccupiedSources,
                ImpactOtherElements = true
            };

            EcThresholdFreeOccupiedStatus = new ElementConfig(this, 6, StrPtr.New("Threshold Free-Occupied Status"), SomeEnum.Unit.mVolt, ThresholdFreeOccupiedStatus, "Voltage threshold for free-Occupied status when the device is configured in Voltage Threshold Mode.");
            // This call sets the initial enabled state of the threshold element to match the
            // source loaded from configuration.
            EnableDisableElements();
        }

        /// <summary>
        /// Call back to change the occupied status source
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode SetFreeOccupiedSource(string value)
        {
            // The comparison is exact and case-sensitive. An unknown value returns BadArgument and
            // leaves the source as it was.
            if (value == "ADIO7")
            {
                TheFreeOccupiedSource = FreeOccupiedSource.ADIO7;
                EnableDisableElements();
                return SomeEnum.SetValueCode.Ok;
            }

            if (value == "Voltage Threshold")
            {
                TheFreeOccupiedSource = FreeOccupiedSource.VoltageThreshold;
                EnableDisableElements();
                return SomeEnum.SetValueCode.Ok;
            }
            if (value == "None")
            {
                TheFreeOccupiedSource = FreeOccupiedSource.None;
                EnableDisableElements();
                return SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.BadArgument;
        }
    }

}
