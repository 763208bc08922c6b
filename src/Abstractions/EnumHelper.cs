/*
 * Maps each value of the system state enumerations to the text it is shown as. Each dictionary has
 * exactly one key per member of its enum, so a lookup of any declared member finds a text. The
 * texts come from CStrGeneric and, once, CStrDcSys, so two enums can show the same text, as
 * Unknown and Ok do.
 */
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Abstractions
{
    /// <summary>
    /// The display texts of the system state enumerations, for their string entries.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Five keys for the five declared modes. A value with no member, such as 4 read from the
        /// MCU, has no key, and the indexer throws KeyNotFoundException for it.
        /// </summary>
        public static readonly Dictionary<EDcOperatingMode, IStrPtr> DicoDcOperatingModes = new Dictionary<EDcOperatingMode, IStrPtr>
        {
            { EDcOperatingMode.Float, CStrGeneric.Float },
            { EDcOperatingMode.Boost, CStrGeneric.Boost },
            { EDcOperatingMode.Test, CStrGeneric.Test },
            { EDcOperatingMode.MainsFailure, CStrGeneric.MainsFailure },
            { EDcOperatingMode.Safe, CStrGeneric.Safe }
        };

        public static readonly Dictionary<ELvdState, IStrPtr> DicoELvdState = new Dictionary<ELvdState, IStrPtr>
        {
            { ELvdState.Unknown, CStrGeneric.Unknown },
            { ELvdState.NotPresent, CStrGeneric.NotPresent },
            { ELvdState.Open, CStrGeneric.Open },
            { ELvdState.Closed, CStrGeneric.Closed }
        };

        public static readonly Dictionary<EBatteryState, IStrPtr> DicoBatteryStates = new Dictionary<EBatteryState, IStrPtr>
        {
            { EBatteryState.Unknown, CStrGeneric.Unknown },
            { EBatteryState.Charge, CStrGeneric.Charge },
            { EBatteryState.Discharge, CStrGeneric.Discharge },
            { EBatteryState.Disconnected, CStrGeneric.Disconnected }
        };

        /// <summary>
        /// The only map that takes a text from CStrDcSys; Load still comes from CStrGeneric.
        /// </summary>
        public static readonly Dictionary<EDcSysTopology, IStrPtr> DicoDcSysTopology = new Dictionary<EDcSysTopology, IStrPtr>
        {
            { EDcSysTopology.LoadAndBattery, CStrDcSys.LoadAndBattery },
            { EDcSysTopology.Load, CStrGeneric.Load }
        };

        public static readonly Dictionary<EPortState, IStrPtr> DicoEPortState = new Dictionary<EPortState, IStrPtr>
        {
            { EPortState.Ok, CStrGeneric.Ok },
            { EPortState.Warning, CStrGeneric.Warning },
            { EPortState.SourceMissing, CStrGeneric.SourceMissing }
        };

        /// <summary>
        /// Gives the text for each of the five results AcOutputGroup.GetRedundancyStateStd can
        /// return, all of which have a key.
        /// </summary>
        public static readonly Dictionary<ERedundancyState, IStrPtr> DicoRedundancyState = new Dictionary<ERedundancyState, IStrPtr>
        {
            { ERedundancyState.Unknown, CStrGeneric.Unknown },
            { ERedundancyState.Ok, CStrGeneric.Ok },
            { ERedundancyState.LessConvertersThanConfigured, CStrGeneric.LessConvertersThanConfigured },
            { ERedundancyState.RedundancyLost, CStrGeneric.RedundancyLost },
            { ERedundancyState.RedundancyPlusOneLost, CStrGeneric.RedundancyPlusOneLost }
        };
    }
}
