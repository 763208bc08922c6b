/*
 * A registry that maps SunSpec model IDs to type descriptions and, for some models, to a factory
 * for a dedicated Block subclass. The static constructor creates every entry, passes it to AddIn
 * with the shared dictionary and keeps the returned info in a named field. GetBlockForDid uses the
 * dictionary to turn each model ID found on a device into a Block at the given register offset.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Devices.Ethernet.Outback.Blocks;
using ZalmeMex.Devices.Ethernet.Sunspec;

namespace ZalmeMex.Devices.Ethernet.Outback
{
    public static class SunSpecTypeInfos
    {
        /// <summary>
        /// Keyed by model ID; the static constructor fills it before any member of the class is
        /// first used, so GetBlockForDid always sees the full set.
        /// </summary>
        public static readonly Dictionary<ushort, SunSpecTypeInfo> Dico;

        public static SunSpecTypeInfo CommonModelBlock;
        public static SunSpecTypeInfo AggregatorBlock;
        public static SunSpecTypeInfo EndBlock;
        public static SunSpecTypeInfo InverterSingle;
        public static SunSpecTypeInfo InverterSplit;
        public static SunSpecTypeInfo Inverter3Phase;
        public static SunSpecTypeInfo BasicCc;
        public static SunSpecTypeInfo Outback;
        public static SunSpecTypeInfo OutbackFmCc;
        public static SunSpecTypeInfo OutbackFx;
        public static SunSpecTypeInfo OutbackFxConfig;
        public static SunSpecTypeInfo OutbackGsSplit;
        public static SunSpecTypeInfo OutbackGsConfig;
        public static SunSpecTypeInfo OutbackGsSingle;
        public static SunSpecTypeInfo OutbackFndc;
        public static SunSpecTypeInfo OutbackFndcConfig;
        public static SunSpecTypeInfo OutbackSysControl;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Block GetBlockForDid(ushort did, ushort offset)
        {
            // There are three outcomes: an unknown ID gives null, which the caller skips; an entry
            // with a GetBlock factory builds its own block type; any other entry gets a generic
            // BlockStd built from the same info and offset.
            if (Dico.ContainsKey(did))
            {
                if (Dico[did].GetBlock != null)
                {
                    return Dico[did].GetBlock(Dico[did], offset);
                }
                return new BlockStd(Dico[did], offset);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static SunSpecTypeInfos()
        {
            Dico = new Dictionary<ushort, SunSpecTypeInfo>();
            // Only entries given a GetBlock lambda get a specialised block, and the lambda
            // receives the entry itself together with the block offset.
            CommonModelBlock = new SunSpecTypeInfo(1, "SunSpec Common Model Block") { GetBlock = (SunSpecTypeInfo ssti, ushort offset) => { return new BlockCommon(ssti, offset); } }.AddIn(Dico);
            // The aggregator entry has no factory, so it falls back to BlockStd.
            AggregatorBlock = new SunSpecTypeInfo(2, "SunSpec Aggregator").AddIn(Dico);
            // The end marker ID 65535 is registered like any model, so it also produces a BlockStd
            // when detection reaches it.
            EndBlock = new SunSpecTypeInfo(65535, "SunSpec End Block").AddIn(Dico);
            InverterSingle = new SunSpecTypeInfo(101, "Single Phase Inverter") { GetBlock = (SunSpecTypeInfo ssti, ushort offset) => { return new BlockSinglePhaseInverter(ssti, offset); } }.AddIn(Dico);
            // The split-phase entry has no factory and gets a BlockStd.
            InverterSplit = new SunSpecTypeInfo(102, "Split Phase Inverter").AddIn(Dico);
            // The three-phase entry builds the same block class as the single-phase one.
            Inverter3Phase = new SunSpecTypeInfo(103, "3 Phase Inverter") { GetBlock = (SunSpecTypeInfo ssti, ushort offset) => { return new BlockSinglePhaseInverter(ssti, offset); } }.AddIn(Dico);
            BasicCc = new SunSpecTypeInfo(64111, "Basic Charge Controller") { GetBlock = (SunSpecTypeInfo ssti, ushort offset) => { return new BlockBasicChargeController(ssti, offset); } }.AddIn(Dico);
            // This block is constructed first and then set up through Init, and Init's result is
            // what is returned as the block.
            Outback = new SunSpecTypeInfo(64110, "OutBack AXS") { GetBlock = (SunSpecTypeInfo ssti, ushort offset) => { return new BlockOutback().Init(ssti, offset); } }.AddIn(Dico);
            OutbackFmCc = new SunSpecTypeInfo(64112, "OutBack FM Charge Controller") { GetBlock = (SunSpecTypeInfo ssti, ushort offset) => { return new BlockOutbackFmChargeController(ssti, offset); } }.AddIn(Dico);
            OutbackFx = new SunSpecTypeInfo(64113, "OutBack FX Inverter") { GetBlock = (SunSpecTypeInfo ssti, ushort offset) => { return new BlockOutbackFxInverter(ssti, offset); } }.AddIn(Dico);
            OutbackFxConfig = new SunSpecTypeInfo(64114, "OutBack FX Inverter Configuration") { GetBlock = (SunSpecTypeInfo ssti, ushort offset) => { return new BlockOutbackFxInverterConfiguration(ssti, offset); } }.AddIn(Dico);
            // Entries 64115 to 64119 have no factory and fall back to BlockStd.
            OutbackGsSplit = new SunSpecTypeInfo(64115, "OutBack Radian Split Phase Inverter").AddIn(Dico);
            OutbackGsConfig = new SunSpecTypeInfo(64116, "OutBack Radian Inverter Configuration").AddIn(Dico);
            OutbackGsSingle = new SunSpecTypeInfo(64117, "OutBack Radian Single Phase Inverter").AddIn(Dico);
            OutbackFndc = new SunSpecTypeInfo(64118, "OutBack FLEXnet-DC Battery Monitor").AddIn(Dico);
            OutbackFndcConfig = new SunSpecTypeInfo(64119, "OutBack FLEXnet-DC Battery Monitor Configuration").AddIn(Dico);
            // The system control entry gets its own BlockSysControl through its factory.
            OutbackSysControl = new SunSpecTypeInfo(64120, "OutBack System Control") { GetBlock = (SunSpecTypeInfo ssti, ushort offset) => { return new BlockSysControl(ssti, offset); } }.AddIn(Dico);
        }
    }
}
