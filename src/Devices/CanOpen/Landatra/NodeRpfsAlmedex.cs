/*
 * Wraps a CANopen node that is recognised by its product software and exposes its measurements,
 * outputs, digital inputs and sixteen slave units as equipment elements. The constructor creates
 * every object-dictionary entry. BindWithSensorsAndActuators calls InitElements, which turns those
 * entries into data elements and controls and creates the per-slave LinkableFosc objects that
 * RefreshSlow later walks. Commands to slaves are packed into one 32-bit word by SendBusCommand
 * and written to a single entry. Site integration only attaches a proxy to remote DC system 1 when
 * that system has none.
 */
using System.Runtime.CompilerServices;
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
	public class NodeRpfsAlmedex : CanOpenNode, IManageMyIntegration
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool NodeIsOfMyType(CanOpenNode anode)
		{
			// The node is matched by the software product it reports, not by its node id.
			return anode.IsMatchingSoftwareOfProduct(PellaNors.AdioFosc);
		}

		/// <summary>
		/// Each value ends up in bits 8–15 of the word built by SendBusCommand. Members without a
		/// value count on from the one before, so MsgMDisconnectMain is 17, MsgMConnectSlave 18,
		/// MsgMDisconnectSlave 19 and Disconnect 21.
		/// </summary>
		public enum FoscCmd
		{
			MsgMConnectMain = 16, //0x10
			MsgMDisconnectMain,
			MsgMConnectSlave,
			MsgMDisconnectSlave,
			Connect = 20, //0x14
			Disconnect,
			MsgMReboot = 35, //0x23
		}

		/// <summary>
		/// Holds the five 32-bit entries of one slave unit. The voltage and current entries each
		/// pack two quantities in tenths: one in the low 16 bits and one in the high 16 bits.
		/// </summary>
		public class FoscOdEntries
		{
			public OdEntUInt OdFoscStatus;
			public OdEntUInt OdFoscVinicity;
			public OdEntUInt OdCurrentTrunk;
			public OdEntUInt OdCurrentLocal;
			public OdEntUInt OdVoltages;

			/// <summary>
			/// Bus voltage comes from the low half of the voltages word and earth voltage from its
			/// high half.
			/// </summary>
			public float VBus
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return ParseLSBDivBy10(OdVoltages);
				}
			}

			public float VEarth
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return ParseMSBDivBy10(OdVoltages);
				}
			}

			/// <summary>
			/// Trunk current is the low half of its entry, and the differential trunk current is
			/// the high half.
			/// </summary>
			public float CurrentTrunk
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return ParseLSBDivBy10(OdCurrentTrunk);
				}
			}

			public float CurrentDiffTrunk
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return ParseMSBDivBy10(OdCurrentTrunk);
				}
			}

			public float CurrentLocal
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return ParseLSBDivBy10(OdCurrentLocal);
				}
			}

			public float CurrentDiffLocal
			{
				[MethodImpl(MethodImplOptions.NoInlining)]
				get
				{
					return ParseMSBDivBy10(OdCurrentLocal);
				}
			}

			/// <summary>
			/// Returns -1 when the entry was never created. For a value of 0x00C80FA0 the high half
			/// 0x00C8 (200) gives 20.0, and the low half 0x0FA0 (4000) gives 400.0.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			private float ParseMSBDivBy10(OdEntUInt od)
			{
				if (od == null)
				{
					return -1f;
				}

				return (float)(od.CoEntValue >> 16) / 10f;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			private float ParseLSBDivBy10(OdEntUInt od)
			{
				if (od == null)
				{
					return -1f;
				}

				return (float)(od.CoEntValue & 0xFFFF) / 10f;
			}
		}

		/// <summary>
		/// Digital input bitmask read from the node, where bit n is input n+1. The constructor's
		/// lambdas test these bits.
		/// </summary>
		public OdEntUInt OdGpi;

		/// <summary>
		/// Output state bitmask: bit 0 is output 1 and bit 1 is output 2, as read by Output1Enabled
		/// and Output2Enabled.
		/// </summary>
		public OdEntUInt OdGpo;

		public OdEntFloat OdVbus;

		public OdEntFloat OdDiffCur1;

		public OdEntFloat OdDiffCur2;

		public OdEntFloat OdDiffCur3;

		public OdEntFloat OdVearth;

		public OdEntFloat OdIOut1;

		public OdEntFloat OdIOut2;

		public OdEntUInt OdVbusAdc;

		public OdEntUInt OdDiffCur1Adc;

		public OdEntUInt OdDiffCur2Adc;

		public OdEntUInt OdDiffCur3Adc;

		public OdEntUInt OdVearthAdc;

		public OdEntUInt OdIOut1Adc;

		public OdEntUInt OdIOut2Adc;

		/// <summary>
		/// Writing a mask here turns on the outputs whose bits are set. OdCmdClear turns them off
		/// the same way, and the controls use 1, 2 or 7 as the mask.
		/// </summary>
		public OdEntUInt OdCmdSet;

		public OdEntUInt OdCmdClear;

		/// <summary>
		/// Receives the packed node/command/parameter word built by SendBusCommand.
		/// </summary>
		public OdEntUInt OdSendBusCmdMsg;

		private readonly EntBoolCfDelegateK[] _digitalInputsEntries;

		public readonly FoscOdEntries[] FosOdEntries;

		/// <summary>
		/// Stays all null until InitElements fills it, which is why RefreshSlow checks each slot.
		/// </summary>
		private readonly LinkableFosc[] _linkableFoscs;

		/// <summary>
		/// Refreshes each slave's enabled element before the base refresh. If called before
		/// binding, the loop finds only nulls and does nothing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void RefreshSlow()
		{
			LinkableFosc[] linkableFoscs = _linkableFoscs;
			foreach (LinkableFosc linkableFosc in linkableFoscs)
			{
				if (linkableFosc != null)
				{
					linkableFosc.RefreshEnabledElement();
				}
			}

			base.RefreshSlow();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NodeRpfsAlmedex(CompasGlobals compasGlobals, CanOpenMgr localCanOpenMgr, DeviceInfoCanOpenNode dic)
			: base(compasGlobals, localCanOpenMgr, dic)
		{
			_digitalInputsEntries = new EntBoolCfDelegateK[4];
			FosOdEntries = new FoscOdEntries[16];
			_linkableFoscs = new LinkableFosc[16];
			base.MyCanOpenNodeType = CanOpenNodeType.Extensions;
			NodeFullyCreated = true;
			// Firmware upload entry; its numeric limits are passed through as given.
			OdNewFirmwareObject = new OdEntSegmented(this, "Firmware", 8447, 1, 60000u, 0, 300000);
			// Seven scaled readings at index 25601, subindexes 1–7, each decoded as a signed
			// 16-bit value divided by 10.
			OdVbus = new OdEntFloat(this, "VBus", 25601, 1, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
			OdDiffCur1 = new OdEntFloat(this, "DiffCur1", 25601, 2, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
			OdDiffCur2 = new OdEntFloat(this, "DiffCur2", 25601, 3, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
			OdDiffCur3 = new OdEntFloat(this, "DiffCur3", 25601, 4, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
			OdVearth = new OdEntFloat(this, "Vearth", 25601, 5, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
			OdIOut1 = new OdEntFloat(this, "IOut1", 25601, 6, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
			OdIOut2 = new OdEntFloat(this, "IOut2", 25601, 7, 2, 800, SomeDelegates.FloatFromSint16DivBy10);
			// Raw ADC counts at index 25602, using the same subindex order as the scaled readings
			// above.
			OdVbusAdc = new OdEntUInt(this, "VbusAdc", 25602, 1, 2, 800, SomeDelegates.OdUIntDelegateNothing);
			OdDiffCur1Adc = new OdEntUInt(this, "DiffCur1Adc", 25602, 2, 2, 800, SomeDelegates.OdUIntDelegateNothing);
			OdDiffCur2Adc = new OdEntUInt(this, "DiffCur2Adc", 25602, 3, 2, 800, SomeDelegates.OdUIntDelegateNothing);
			OdDiffCur3Adc = new OdEntUInt(this, "DiffCur3Adc", 25602, 4, 2, 800, SomeDelegates.OdUIntDelegateNothing);
			OdVearthAdc = new OdEntUInt(this, "VearthAdc", 25602, 5, 2, 800, SomeDelegates.OdUIntDelegateNothing);
			OdIOut1Adc = new OdEntUInt(this, "IOut1Adc", 25602, 6, 2, 800, SomeDelegates.OdUIntDelegateNothing);
			OdIOut2Adc = new OdEntUInt(this, "IOut2Adc", 25602, 7, 2, 800, SomeDelegates.OdUIntDelegateNothing);
			// Index 25603 holds the set and clear command registers (subindexes 1 and 2), the
			// inputs and outputs (3 and 4) and the bus command word (6).
			OdCmdSet = new OdEntUInt(this, "CMD_SET", 25603, 1, 1, 0, SomeDelegates.OdUIntDelegateNothing);
			OdCmdClear = new OdEntUInt(this, "CMD_CLEAR", 25603, 2, 1, 0, SomeDelegates.OdUIntDelegateNothing);
			OdGpi = new OdEntUInt(this, "DI", 25603, 3, 3, 1000, SomeDelegates.OdUIntDelegateNothing);
			OdGpo = new OdEntUInt(this, "DO", 25603, 4, 3, 1000, SomeDelegates.OdUIntDelegateNothing);
			OdSendBusCmdMsg = new OdEntUInt(this, "BUS_CMD", 25603, 6, 4, 0, SomeDelegates.OdUIntDelegateNothing);
			// Slave b uses subindex b, except slave 0, which moves to subindex 31. Entry names are
			// 1-based, so slave 0 becomes "Status1" at subindex 31 and slave 3 becomes "Status4"
			// at subindex 3. SendBusCommand applies the same 0 → 31 mapping.
			for (byte b = 0; b < FosOdEntries.Length; b++)
			{
				byte objectSubIndex = b;
				if (objectSubIndex == 0)
				{
					objectSubIndex = 31;
				}

				FosOdEntries[b] = new FoscOdEntries();
				FosOdEntries[b].OdFoscStatus = new OdEntUInt(this, "Status" + (b + 1), 25604, objectSubIndex, 4, 3000, SomeDelegates.OdUIntDelegateNothing);
				FosOdEntries[b].OdFoscVinicity = new OdEntUInt(this, "Vinicity" + (b + 1), 25605, objectSubIndex, 4, 3000, SomeDelegates.OdUIntDelegateNothing);
				FosOdEntries[b].OdCurrentLocal = new OdEntUInt(this, "Current Local" + (b + 1), 25606, objectSubIndex, 4, 3000, SomeDelegates.OdUIntDelegateNothing);
				FosOdEntries[b].OdCurrentTrunk = new OdEntUInt(this, "Current Trunk" + (b + 1), 25607, objectSubIndex, 4, 3000, SomeDelegates.OdUIntDelegateNothing);
				FosOdEntries[b].OdVoltages = new OdEntUInt(this, "Voltages" + (b + 1), 25609, objectSubIndex, 4, 3000, SomeDelegates.OdUIntDelegateNothing);
			}

			// mask is declared inside the loop, so each lambda captures its own bit. For num = 2
			// the mask is 4, and the entry is true when bit 2 of the current OdGpi value is set.
			for (uint num = 0u; num < 4; num++)
			{
				uint mask = 1u << (int)num;
				EntBoolCfDelegateK entBoolCfDelegateK = new EntBoolCfDelegateK(this, "DI" + num + 1, () => SomeFunctions.ByteToBool(OdGpi.Value & mask), null);
				_digitalInputsEntries[num] = entBoolCfDelegateK;
			}
		}

		/// <summary>
		/// Packs the node id into bits 0–7, the command into bits 8–15 and the parameter into bits
		/// 16–31. Parameter bits above 16 are shifted out of the 32-bit word.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SendBusCommand(FoscCmd cmd, byte nodeId, uint param)
		{
			// Node id 0 is mapped to 31 to match slave 0's subindex. The value 255 becomes 0,
			// which the "reboot all" controls use to address every slave.
			if (nodeId == 0)
			{
				nodeId = 31;
			}
			else if (nodeId == 255)
			{
				nodeId = 0;
			}

			uint num = (uint)nodeId;
			// Example: MsgMReboot (0x23) with node id 255 and parameter 1 gives 0x00 + 0x2300 +
			// 0x10000 = 0x00012300.
			num += (uint)((int)cmd << 8);
			num += param << 16;
			OdSendBusCmdMsg.Write(num);
			base.CompasGlobals.CanMgr.Logger.Debug("ALMEDEX CMD SENT: 0x" + num.ToString("x8"));
		}

		/// <summary>
		/// Registers elements in this order: the node description, two reboot controls, one
		/// linkable block per slave, the four digital inputs, the DC bus readings and the output
		/// controls. It also fills _linkableFoscs, which RefreshSlow depends on.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitElements(Equipment equipment)
		{
			new LinkableIxdefenStdCanOpenNodeDesc(this).InitAndGetCollection(CollectionOfLinkable, 1u, 0u, 0u, 0u, 0u).LinkWithEquipment(equipment);
			// Both reboot controls broadcast to all slaves and differ only in the parameter, 0
			// here and 1 in the next control.
			equipment.ElementControl(20u, InternalStr.New("Reboot All Slave"), CstrSpecAlmedex.Fosc, CstrSpecAlmedex.FoscAll, (string value) =>
			{
				SendBusCommand(FoscCmd.MsgMReboot, 255, 0u);
				return SomeEnum.SetValueCode.CommandExecuted;
			});
			equipment.ElementControl(21u, InternalStr.New("Reboot All"), CstrSpecAlmedex.Fosc, CstrSpecAlmedex.FoscAll, (string value) =>
			{
				SendBusCommand(FoscCmd.MsgMReboot, 255, 1u);
				return SomeEnum.SetValueCode.CommandExecuted;
			});
			// Runs over all 16 slaves. Each slave's element ids start at 100 + num × 20, so slave
			// 15 starts at 400.
			for (uint num = 0u; num <= 15; num++)
			{
				LinkableFosc linkableFosc = new LinkableFosc(equipment.CompasMonitoringGlobals, num, FosOdEntries[num], this);
				_linkableFoscs[num] = linkableFosc;
				linkableFosc.InitAndGetCollection(CollectionOfLinkable, 100u + num * 20).LinkWithEquipment(equipment);
			}

			for (uint num2 = 0u; num2 < _digitalInputsEntries.Length; num2++)
			{
				LinkableDigitalInput linkableDigitalInput = new LinkableDigitalInput(num2 + 1, CStrGeneric.DigitalInput, InternalStr.New("D" + (num2 + 1)), _digitalInputsEntries[num2]);
				// The ids grow with the input number. For the second input (num2 = 1) they are
				// 572, 572, 572 and 573.
				LinkableElements linkableElements = linkableDigitalInput.InitAndGetCollection(CollectionOfLinkable, 0u, 571 + num2, 571 + num2, 571 + num2 * 2, 0u);
				// Gives the inputs no severity and no set or clear delay.
				linkableDigitalInput.Ea.SeverityType = SomeEnum.SeverityType.None;
				linkableDigitalInput.Ea.DelayClear = 0;
				linkableDigitalInput.Ea.DelaySet = 0;
				linkableElements.LinkWithEquipment(equipment);
			}

			// Output labels shared by the data elements and controls of output 1 and output 2.
			StrPtrWithParams strPtrWithParams = StrPtrWithParams.New(CStrGeneric.DcOutputX, 1);
			StrPtrWithParams strPtrWithParams2 = StrPtrWithParams.New(CStrGeneric.DcOutputX, 2);
			new ElementData(equipment, 510u, CStrGeneric.Voltage, CStrGeneric.DCBus, CStrGeneral.General, SomeEnum.Unit.Volt, () => OdVbus.Value.ToString("F1", StringMgr.TheNumberFormat), () => OdVbus.Value, RecordMode.EnabledByDefault, "The 380V DC bus voltage in volt.");
			new ElementData(equipment, 511u, InternalStr.New("Earth Mid Point Voltage"), CStrGeneric.DCBus, null, SomeEnum.Unit.Volt, () => OdVearth.Value.ToString("F1", StringMgr.TheNumberFormat), () => OdVearth.Value, RecordMode.EnabledByDefault, "The earth mid point");
			// The enabled flags show text taken from the OdGpo bits but always record the numeric
			// value 0.
			new ElementData(equipment, 520u, InternalStr.New("Output 1 Enabled"), CStrGeneric.DCBus, strPtrWithParams, SomeEnum.Unit.YesOrNo, () => Output1Enabled.ToString(), () => 0, RecordMode.DisabledByDefault, "");
			new ElementData(equipment, 521u, InternalStr.New("Differential Current Output 1"), CStrGeneric.DCBus, strPtrWithParams, SomeEnum.Unit.mAmpere, () => OdDiffCur1.Value.ToString("F1", StringMgr.TheNumberFormat), () => OdDiffCur1.Value, RecordMode.EnabledByDefault, "Differential Current 1");
			new ElementData(equipment, 522u, InternalStr.New("Output Current 1"), CStrGeneric.DCBus, strPtrWithParams, SomeEnum.Unit.Ampere, () => OdIOut1.Value.ToString("F1", StringMgr.TheNumberFormat), () => OdIOut1.Value, RecordMode.EnabledByDefault, "Current 1");
			new ElementData(equipment, 530u, InternalStr.New("Output 2 Enabled"), CStrGeneric.DCBus, strPtrWithParams2, SomeEnum.Unit.YesOrNo, () => Output2Enabled.ToString(), () => 0, RecordMode.DisabledByDefault, "");
			new ElementData(equipment, 531u, InternalStr.New("Differential Current Output 2"), CStrGeneric.DCBus, strPtrWithParams2, SomeEnum.Unit.mAmpere, () => OdDiffCur2.Value.ToString("F1", StringMgr.TheNumberFormat), () => OdDiffCur2.Value, RecordMode.EnabledByDefault, "Differential Current 2");
			new ElementData(equipment, 532u, InternalStr.New("Output Current 2"), CStrGeneric.DCBus, strPtrWithParams2, SomeEnum.Unit.Ampere, () => OdIOut2.Value.ToString("F1", StringMgr.TheNumberFormat), () => OdIOut2.Value, RecordMode.EnabledByDefault, "Current 2");
			// The mask 7 sets bits 0–2 at once. The per-output controls below use bit 1 for output
			// 1 and bit 2 for output 2.
			equipment.ElementControl(510u, InternalStr.New("Enable All Output"), CStrGeneric.DCBus, CStrGeneric.DcOutputs, (string value) =>
			{
				OdCmdSet.Write(7u);
				return SomeEnum.SetValueCode.CommandExecuted;
			});
			equipment.ElementControl(511u, InternalStr.New("Disable All Output"), CStrGeneric.DCBus, CStrGeneric.DcOutputs, (string value) =>
			{
				OdCmdClear.Write(7u);
				return SomeEnum.SetValueCode.CommandExecuted;
			});
			equipment.ElementControl(512u, InternalStr.New("Enable Output 1"), CStrGeneric.DCBus, strPtrWithParams, (string value) =>
			{
				OdCmdSet.Write(1u);
				return SomeEnum.SetValueCode.CommandExecuted;
			});
			equipment.ElementControl(513u, InternalStr.New("Disable Output 1"), CStrGeneric.DCBus, strPtrWithParams, (string value) =>
			{
				OdCmdClear.Write(1u);
				return SomeEnum.SetValueCode.CommandExecuted;
			});
			equipment.ElementControl(514u, InternalStr.New("Enable Output 2"), CStrGeneric.DCBus, strPtrWithParams2, (string value) =>
			{
				OdCmdSet.Write(2u);
				return SomeEnum.SetValueCode.CommandExecuted;
			});
			equipment.ElementControl(515u, InternalStr.New("Disable Output 2"), CStrGeneric.DCBus, strPtrWithParams2, (string value) =>
			{
				OdCmdClear.Write(2u);
				return SomeEnum.SetValueCode.CommandExecuted;
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void BindWithSensorsAndActuators(SensorsAndActuators equipment)
		{
			// Binding consists only of creating the elements.
			InitElements(equipment);
		}

		/// <summary>
		/// Always reports that the node was not integrated. It attaches the proxy only when remote
		/// DC system 1 has none, so repeated calls leave an existing proxy in place.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
		{
			RemoteDcSystem remoteDcSystem = inventoryMgr.GetRemoteDcSystem(1u);
			if (remoteDcSystem.Proxy == null)
			{
				ProxyRemoteDcSystemAlmedex.BindWithRemotePowerFeedingSystem(remoteDcSystem);
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool ManageRemoval()
		{
			return true;
		}

		public bool Output1Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Reads the last known OdGpo value and tests bit 0.
				return (OdGpo.Value & 1) != 0;
			}
		}

		public bool Output2Enabled
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (OdGpo.Value & 2) != 0;
			}
		}
	}
}
