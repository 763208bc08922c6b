/*
 * Registry that maps SunSpec model IDs to descriptive entries and block factories. Each
 * SunSpecTypeInfo adds itself to the shared Dico, keyed by its ID, when AddIn runs. The static
 * constructor registers every listed model once, on first use of SunSpecTypeInfos. GetBlockForDid
 * looks up an ID and builds a block through the entry's GetBlock delegate. It falls back to a
 * BlockStd for entries with no delegate and returns null for IDs that are not in Dico.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Devices.Ethernet.Outback.Blocks;

namespace ZalmeMex.Devices.Ethernet.Sunspec
{
    // ---------------------------------------------------------------------------------------------

    public class SunSpecTypeInfo
    {
        /// <summary>
        /// Model identifier; AddIn also uses it as the key under which this entry is stored.
        /// </summary>
        public ushort Did;
        public string Name;
        /// <summary>
        /// Optional factory; when it is null, GetBlockForDid builds a generic BlockStd instead.
        /// </summary>
        public GetBlockDelegate GetBlock;

        /// <summary>
        /// Factory signature: it receives the entry itself and the block's offset, and returns the
        /// block built for that model.
        /// </summary>
        public delegate Block GetBlockDelegate(SunSpecTypeInfo ssti, ushort offset);

        // ---

        public SunSpecTypeInfo(ushort did, string name)
        {
            Name = name;
            Did = did;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate key, so registering two entries
        /// with one ID fails. Returning this lets construction, registration and assignment happen
        /// in one expression.
        /// </summary>
        public SunSpecTypeInfo AddIn(Dictionary<ushort, SunSpecTypeInfo> dico)
        {
            dico.Add(Did, this);
            return this;
        }
    }

    // ---------------------------------------------------------------------------------------------

    public static class SunSpecTypeInfos
    {

        /// <summary>
        /// Keyed by model ID and filled by the static constructor through AddIn.
        /// </summary>
        public static readonly Dictionary<ushort, SunSpecTypeInfo> Dico = new Dictionary<ushort, SunSpecTypeInfo>();
        /// <summary>
        /// Named handles to the registered entries, each set once by the static constructor.
        /// </summary>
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

        // ---

        public static Block GetBlockForDid(ushort did, ushort offset)
        {
            // Example: 0xfa73 is registered without a factory, so a BlockStd is returned; 0xfa79
            // is not among the registered IDs, so the result is null.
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

        // ---

        static SunSpecTypeInfos()
        {
            // A duplicate ID in this list would throw inside the type initializer, and every later
            // access to SunSpecTypeInfos would then fail with TypeInitializationException.
            CommonModelBlock = new SunSpecTypeInfo(1, "SunSpec Common Model Block") { GetBlock = (ssti, offset) => new BlockCommon(ssti, offset) }.AddIn(Dico);
            AggregatorBlock = new SunSpecTypeInfo(2, "SunSpec Aggregator").AddIn(Dico);
            // Has no factory, so a lookup of 0xffff yields a BlockStd.
            EndBlock = new SunSpecTypeInfo(0xffff, "SunSpec End Block").AddIn(Dico);


            // All three inverter IDs share one block class; the entry passed in still tells them
            // apart.
            InverterSingle = new SunSpecTypeInfo(0x0065, "Single Phase Inverter") { GetBlock = (ssti, offset) => new BlockSingleOrMultiPhaseInverter(ssti, offset) }.AddIn(Dico);
            InverterSplit = new SunSpecTypeInfo(0x0066, "Split Phase Inverter") { GetBlock = (ssti, offset) => new BlockSingleOrMultiPhaseInverter(ssti, offset) }.AddIn(Dico);
            Inverter3Phase = new SunSpecTypeInfo(0x0067, "3 Phase Inverter") { GetBlock = (ssti, offset) => new BlockSingleOrMultiPhaseInverter(ssti, offset) }.AddIn(Dico);

            BasicCc = new SunSpecTypeInfo(0xfa6f, "Basic Charge Controller") { GetBlock = (ssti, offset) => new BlockBasicChargeController(ssti, offset) }.AddIn(Dico);


            // Unlike the other factories, this one builds the block with a parameterless
            // constructor and then calls Init. Init's return value is what gets returned.
            Outback = new SunSpecTypeInfo(0xfa6e, "OutBack AXS") { GetBlock = (ssti, offset) => new BlockOutback().Init(ssti, offset) }.AddIn(Dico);
            OutbackFmCc = new SunSpecTypeInfo(0xfa70, "OutBack FM Charge Controller") { GetBlock = (ssti, offset) => new BlockOutbackFmChargeController(ssti, offset) }.AddIn(Dico);
            OutbackFx = new SunSpecTypeInfo(0xfa71, "OutBack FX Inverter") { GetBlock = (ssti, offset) => new BlockOutbackFxInverter(ssti, offset) }.AddIn(Dico);
            OutbackFxConfig = new SunSpecTypeInfo(0xfa72, "OutBack FX Inverter Configuration") { GetBlock = (ssti, offset) => new BlockOutbackFxInverterConfiguration(ssti, offset) }.AddIn(Dico);
            // These five entries carry no factory, so their blocks are built as BlockStd.
            OutbackGsSplit = new SunSpecTypeInfo(0xfa73, "OutBack Radian Split Phase Inverter").AddIn(Dico);
            OutbackGsConfig = new SunSpecTypeInfo(0xfa74, "OutBack Radian Inverter Configuration").AddIn(Dico);
            OutbackGsSingle = new SunSpecTypeInfo(0xfa75, "OutBack Radian Single Phase Inverter").AddIn(Dico);
            OutbackFndc = new SunSpecTypeInfo(0xfa76, "OutBack FLEXnet-DC Battery Monitor").AddIn(Dico);
            OutbackFndcConfig = new SunSpecTypeInfo(0xfa77, "OutBack FLEXnet-DC Battery Monitor Configuration").AddIn(Dico);
            OutbackSysControl = new SunSpecTypeInfo(0xfa78, "OutBack System Control") { GetBlock = (ssti, offset) => new BlockSysControl(ssti, offset) }.AddIn(Dico);


        }

    }
}
