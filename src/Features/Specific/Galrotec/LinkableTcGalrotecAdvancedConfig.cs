/*
 * Holds the advanced configuration of a Galrotec TC as three millivolt thresholds, a free-occupied
 * status source, a free-occupied voltage threshold and a UI mode. InitWithoutIdShifts wraps each
 * value in an ElementConfig with its own numeric id. The source is not bound to an entity but to a
 * pair of conversion methods that map it to and from its display strings. Whenever the source
 * changes, EnableDisableElements enables the free-occupied threshold only in Voltage Threshold
 * mode.
 */
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.Specific.Galrotec
{
    /**
     * Linkable TC Galrotec - Advanced Config.
     * @class LinkableTcGalrotecAdvancedConfig
     */
    public class LinkableTcGalrotecAdvancedConfig : LinkableCollectionWithSameStartId
    {
        /// <summary>
        /// Choice strings for the source, listed in enum order; FreeOccupiedSourceToString must
        /// return and FreeOccupiedSourceFromString must accept exactly these spellings, or a
        /// selected choice would not round-trip.
        /// </summary>
        private static readonly string[] ArrFreeOccupiedSources = { "ADIO7", "Voltage Threshold", "None" };

        public enum FreeOccupiedSource
        {
            Adio7, VoltageThreshold, None
        }

        public readonly EntUintCfK ThresholdOvervoltageA = new EntUintCfK((uint) EMvDefaultValues.ThresholdOvervoltageA1, EntUintCfK.Constraint.Mv);
        public readonly EntUintCfK ThresholdCriticalC = new EntUintCfK((uint) EMvDefaultValues.ThresholdCriticalC1, EntUintCfK.Constraint.Mv);
        public readonly EntUintCfK ThresholdTcBusy = new EntUintCfK((uint) EMvDefaultValues.ThresholdTcBusy1, EntUintCfK.Constraint.Mv);
        /// <summary>
        /// Starts as Adio7, so right after init the free-occupied threshold element is disabled
        /// until the source becomes Voltage Threshold.
        /// </summary>
        public FreeOccupiedSource TheFreeOccupiedSource = FreeOccupiedSource.Adio7;
        /// <summary>
        /// Defaults to 0 mV and only matters when the source is VoltageThreshold.
        /// </summary>
        public readonly EntUintCfK ThresholdFreeOccupiedStatus = new EntUintCfK(0, EntUintCfK.Constraint.Mv);

        private static readonly System.Collections.Generic.Dictionary<EUiConfig, IStrPtr> DicoUiConfig = new System.Collections.Generic.Dictionary<EUiConfig, IStrPtr>
        {
            {EUiConfig.Standard, InternalStr.New("Standard")},
            {EUiConfig.Priledex, InternalStr.New("Priledex")}
        };

        /// <summary>
        /// UI mode defaults to Priledex, not Standard.
        /// </summary>
        public EntStringEnumCf<EUiConfig> EntUiConfig = new EntStringEnumCf<EUiConfig>(DicoUiConfig, EUiConfig.Priledex);

        public ElementConfig EcA;
        public ElementConfig EcC;
        public ElementConfig EcBusy;
        public ElementConfig EcFreeOccupiedSource;
        public ElementConfig EcThresholdFreeOccupiedStatus;
        public ElementConfig EcUiConfig;

        public static string[] FreeOccupiedSources()
        {
            return ArrFreeOccupiedSources;
        }

        public string FreeOccupiedSourceToString()
        {
            // Any value other than the first two, None included, falls through to "None".
            switch (TheFreeOccupiedSource)
            {
                case FreeOccupiedSource.Adio7:
                    return "ADIO7";
                case FreeOccupiedSource.VoltageThreshold:
                    return "Voltage Threshold";
                default:
                    return "None";
            }
        }

        public void EnableDisableElements()
        {
            // The elements only exist once InitWithoutIdShifts has run, so an earlier call, for
            // example from a source change, does nothing; InitWithoutIdShifts calls this again at
            // its end.
            if (EcThresholdFreeOccupiedStatus == null)
                return;
            EcThresholdFreeOccupiedStatus.Disabled = TheFreeOccupiedSource != FreeOccupiedSource.VoltageThreshold;
        }

        protected override void InitWithoutIdShifts()
        {
            EcA = new ElementConfig(this, 0, InternalStr.New("Threshold Overvoltage (A)"), Unit.MilliVolt, ThresholdOvervoltageA);
            EcC = new ElementConfig(this, 1, InternalStr.New("Threshold Critical (C)"), Unit.MilliVolt, ThresholdCriticalC);
            EcBusy = new ElementConfig(this, 2, InternalStr.New("Threshold TC Busy"), Unit.MilliVolt, ThresholdTcBusy);

            // Bound to the conversion methods rather than an entity; ImpactOtherElements marks
            // that setting it changes other elements, here the disabled state of the threshold
            // below.
            EcFreeOccupiedSource = new ElementConfig(this, 5, InternalStr.New("Free-Occupied Status Source"), Unit.NoneString, FreeOccupiedSourceToString, FreeOccupiedSourceFromString, "The data source of the occupied status: We use ADIO7 inputs or a voltage threshold or we disable the status.")
            {
                GetArrayOfChoices = FreeOccupiedSources,
                ImpactOtherElements = true
            };
            EcThresholdFreeOccupiedStatus = new ElementConfig(this, 6, InternalStr.New("Threshold Free-Occupied Status"), Unit.MilliVolt, ThresholdFreeOccupiedStatus, "Voltage threshold for free-Occupied status when the device is configured in Voltage Threshold Mode.");

            EcUiConfig = new ElementConfig(this, 9, InternalStr.New("UI Mode"), Unit.NoneString, EntUiConfig, "");

            // Applies the disabled state that matches the current source, Adio7 by default, so the
            // threshold starts disabled.
            EnableDisableElements();
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "voltage threshold" returns BadArgument and leaves
        /// TheFreeOccupiedSource and the disabled states unchanged.
        /// </summary>
        private SomeEnum.SetValueCode FreeOccupiedSourceFromString(string value)
        {
            if (value == "ADIO7")
            {
                TheFreeOccupiedSource = FreeOccupiedSource.Adio7;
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
