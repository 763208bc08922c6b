/*
 * Maps SunSpec model IDs to a display name and an optional block factory, and builds a block for
 * an ID found during a scan. The static constructor registers each known model once into a shared
 * dictionary. GetBlockForDid looks an ID up there and uses the model's factory if it has one,
 * falling back to a generic BlockStd otherwise. An unknown ID yields null.
 */
using System.Collections.Generic;
using ZalmeMex.EthernetDevices.SunSpec.Blocks;


namespace ZalmeMex.EthernetDevices.SunSpec
{
	public class SunSpecTypeInfo
	{
		public ushort Did;
		public string Name;
		/// <summary>
		/// Optional factory; when null, GetBlockForDid builds a BlockStd instead.
		/// </summary>
		public GetBlockDelegate GetBlock;

		public SunSpecTypeInfo(ushort did, string name)
		{
			Name = name;
			Did = did;
		}

		public SunSpecTypeInfo AddIn(Dictionary<ushort, SunSpecTypeInfo> dico)
		{
			// Dictionary.Add throws on a duplicate ID, so each ID can be registered only once;
			// returning this lets registration chain onto an object initializer.
			dico.Add(Did, this);
			return this;
		}

		public delegate Block GetBlockDelegate(SunSpecTypeInfo ssti, ushort offset);
	}

	public static class SunSpecTypeInfos
	{
		/// <summary>
		/// Keyed by model ID; filled only by the static constructor, which runs before any member
		/// of this class is used.
		/// </summary>
		public static Dictionary<ushort, SunSpecTypeInfo> dico;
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

		static SunSpecTypeInfos()
		{
			dico = new Dictionary<ushort, SunSpecTypeInfo>();
			// The object initializer sets GetBlock before AddIn runs, so the stored entry already
			// carries its factory.
			CommonModelBlock = new SunSpecTypeInfo(1, "SunSpec Common Model Block")
				{
					GetBlock = (ssti, offset) => new BlockCommon(ssti, offset)
				}.AddIn(dico);
			// Entries like this one have no factory and resolve to BlockStd; the End Block does
			// too, with ID 65535.
			AggregatorBlock = new SunSpecTypeInfo(2, "SunSpec Aggregator").AddIn(dico);
			EndBlock = new SunSpecTypeInfo(65535, "SunSpec End Block").AddIn(dico);
			InverterSingle = new SunSpecTypeInfo(101, "Single Phase Inverter")
				{
					GetBlock = (ssti, offset) => new BlockSinglePhaseInverter(ssti, offset)
				}.AddIn(dico);
			InverterSplit = new SunSpecTypeInfo(102, "Split Phase Inverter").AddIn(dico);
			Inverter3Phase = new SunSpecTypeInfo(103, "3 Phase Inverter").AddIn(dico);
			BasicCc = new SunSpecTypeInfo(64111, "Basic Charge Controller")
				{
					GetBlock = (ssti, offset) => new BlockBasicChargeController(ssti, offset)
				}.AddIn(dico);
			Outback = new SunSpecTypeInfo(64110, "OutBack AXS")
				{
					GetBlock = (ssti, offset) => new BlockOutback().Init(ssti, offset)
				}.AddIn(dico);
			OutbackFmCc = new SunSpecTypeInfo(64112, "OutBack FM Charge Controller")
				{
					GetBlock = (ssti, offset) => new BlockOutbackFMChargeController(ssti, offset)
				}.AddIn(dico);
			OutbackFx = new SunSpecTypeInfo(64113, "OutBack FX Inverter")
				{
					GetBlock = (ssti, offset) => new BlockOutbackFxInverter(ssti, offset)
				}.AddIn(dico);
			OutbackFxConfig = new SunSpecTypeInfo(64114, "OutBack FX Inverter Configuration")
				{
					GetBlock = (ssti, offset) => new BlockOutbackFxInverterConfiguration(ssti, offset)
				}.AddIn(dico);
			OutbackGsSplit = new SunSpecTypeInfo(64115, "OutBack Radian Split Phase Inverter").AddIn(dico);
			OutbackGsConfig = new SunSpecTypeInfo(64116, "OutBack Radian Inverter Configuration").AddIn(dico);
			OutbackGsSingle = new SunSpecTypeInfo(64117, "OutBack Radian Single Phase Inverter").AddIn(dico);
			OutbackFndc = new SunSpecTypeInfo(64118, "OutBack FLEXnet-DC Battery Monitor").AddIn(dico);
			OutbackFndcConfig = new SunSpecTypeInfo(64119, "OutBack FLEXnet-DC Battery Monitor Configuration").AddIn(dico);
			OutbackSysControl = new SunSpecTypeInfo(64120, "OutBack System Control")
				{
					GetBlock = (ssti, offset) => new BlockSysControl(ssti, offset)
				}.AddIn(dico);
		}

		/// <summary>
		/// For example, 64111 gives a BlockBasicChargeController, 102 gives a BlockStd, and an
		/// unregistered ID gives null.
		/// </summary>
		public static Block GetBlockForDid(ushort did, ushort offset)
		{
			if (!dico.ContainsKey(did))
				return null;
			SunSpecTypeInfo info = dico[did];
			if (info.GetBlock != null)
				return info.GetBlock(info, offset);
			return new BlockStd(info, offset);
		}
	}
}
