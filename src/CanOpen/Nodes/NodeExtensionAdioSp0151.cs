/*
 * Wraps a CANopen extension node whose six digital inputs and six voltages pair up into six
 * LinkableTcGalrotec channels. The constructor builds the object-dictionary entries and boolean
 * entries that each read one bit of the input word. BindWithSensorsAndActuators creates, links and
 * stores the channels, so RefreshSlow has nothing to update before it runs. RefreshSlow refreshes
 * each channel's alarms and links its alarm entries to records 11 and 12 of the Sa101 data table
 * once that table has them.
 */
using System;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using ZalmeMex.CanOpen;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.ElementFact;
using ZalmeMex.Equipments;
using ZalmeMex.Models;
using ZalmeMex.Strings;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.CanOpen.Nodes
{
    using CStr = ZalmeMex.Strings.CStr;
	public class NodeExtensionAdioSp0151 : CanOpenNode
	{
		public OdEntUInt[] OdVoltages;
		public OdEntUInt OdGpi;
		public OdEntUInt OdTestVersion;
		public Entry.EntBoolDelegate[] DigitalInputsEntries;
		/// <summary>
		/// Static, so one instance is shared by every node: the first constructed node creates it,
		/// and only node 0x6F links it to equipment.
		/// </summary>
		public static LinkableTcGalrotecAdvancedConfig AdvTcConfig;
		public List<LinkableTcGalrotec> CvsGalrotec;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool NodeIsOfMyType(CanOpenNode anode)
		{
			return anode.IsMatchingSoftwareOfProduct(PellaNors.AdioSp0151);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public sealed override void SetAsNew()
		{
			// Replacing the list drops channels added by an earlier bind.
			CvsGalrotec = new List<LinkableTcGalrotec>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public NodeExtensionAdioSp0151(CompasGlobals compasMonitoringGlobals, CANOpen localCanOpen, DeviceInfoCanOpenNode dic)
			: base(compasMonitoringGlobals, localCanOpen, dic)
		{
			OdVoltages = new OdEntUInt[6];
			DigitalInputsEntries = new Entry.EntBoolDelegate[OdVoltages.Length];
			SetAsNew();

			MyCanOpenNodeType = CanOpenNodeType.Extensions;
			NodeFullyCreated = true;

			if (AdvTcConfig == null)
			{
				AdvTcConfig = new LinkableTcGalrotecAdvancedConfig(this);
			}

			OdGpi = new OdEntUInt(this, "DI", 0x6000, 1, 2, 0x7D0, SomeDelegates.OdUIntDelegateNothing);

			for (uint index = 0; index < DigitalInputsEntries.Length; index += 1U)
			{
				// Declared inside the loop, so each lambda captures its own bit: input 0 reads bit
				// 0, input 5 bit 5, from OdGpi's value at call time.
				uint mask = 1u << (int)index;

				var diEntry = new Entry.EntBoolDelegate(this, "DI" + index + 1, () => Elements.SomeFunctions.ByteToBool(OdGpi.Value & mask), null);
				DigitalInputsEntries[index] = diEntry;
			}

			for (int i = 0; i < 6; i++)
			{
				OdVoltages[i] = new OdEntUInt(this, "V" + (i + 1).ToString(CultureInfo.InvariantCulture), 0x6401, (byte)(1 + i), 2, 0x1F4, SomeDelegates.OdUIntDelegateNothing);
			}

			OdTestVersion = new OdEntUInt(this, "TestCfg", 0x2020, 0x03, 1, 0x2710, SomeDelegates.OdUIntDelegateNothing);
		}



		/// <summary>
		/// Builds a fresh GalrotecInfo on every call. Only EaAlA is checked for an existing link,
		/// and when it lacks a record all four alarm entries are linked to it together. Records 11
		/// and 12 are looked up independently, so a channel can gain one before the other.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void RefreshSlow()
		{
			GalrotecInfo galrotecInfo = new GalrotecInfo(CompasMonitoringGlobals);
			ElementData recordSa101Ea_al_A = null;
			ElementData recordSa101Ea_al_B = null;
			if (galrotecInfo.Sa101 != null)
			{
				if (galrotecInfo.Sa101.TableData.Contains(11u))
					recordSa101Ea_al_A = galrotecInfo.Sa101.TableData[11u];

				if (galrotecInfo.Sa101.TableData.Contains(12u))
					recordSa101Ea_al_B = galrotecInfo.Sa101.TableData[12u];
			}
			foreach (LinkableTcGalrotec galrotec in this.CvsGalrotec)
			{
				galrotec.RefreshRxAlarms(galrotecInfo);

				if (recordSa101Ea_al_A != null && !galrotec.EaAlA.IsLinkedWithElement(recordSa101Ea_al_A))
				{
					galrotec.EaAlA.LinkWithElement(recordSa101Ea_al_A);
					galrotec.EaAlB.LinkWithElement(recordSa101Ea_al_A);
					galrotec.EaAlC.LinkWithElement(recordSa101Ea_al_A);
					galrotec.EaAlD.LinkWithElement(recordSa101Ea_al_A);

				}

				if (recordSa101Ea_al_B != null && !galrotec.EaAlA.IsLinkedWithElement(recordSa101Ea_al_B))
				{
					galrotec.EaAlA.LinkWithElement(recordSa101Ea_al_B);
					galrotec.EaAlB.LinkWithElement(recordSa101Ea_al_B);
					galrotec.EaAlC.LinkWithElement(recordSa101Ea_al_B);
					galrotec.EaAlD.LinkWithElement(recordSa101Ea_al_B);

				}
			}

		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void BindWithSensorsAndActuators(SensorsAndActuators equipment)
		{
			this.AddMitraStandardDescriptionTable(equipment);

			if (MyNodeId == 0x6F)
			{
				NodeExtensionAdioSp0151.AdvTcConfig.InitAndGetCollection(this.CollectionOfLinkable, 1u).LinkWithEquipment(equipment);
			}

			// Channels are numbered globally as j + 6*(MyNodeId - 0x6F): node 0x6F gets 1-6, node
			// 0x70 gets 7-12; collection bases run 20, 40 … 120.
			for (uint j = 1; j < 7; j++)
			{
				var index = j - 1;

				var din = DigitalInputsEntries[index];

				var galrotec = new LinkableTcGalrotec(equipment.CompasMonitoringGlobals, j + 6u * (MyNodeId - 0x6Fu), din, OdVoltages[index]);

				galrotec.InitAndGetCollection(this.CollectionOfLinkable, j * 20u)
					  .LinkWithEquipment(equipment);

				this.CvsGalrotec.Add(galrotec);

				galrotec.EdRxVoltage.TheElementDataRecord.EnableDeltaRecord(5f,  86400);
				galrotec.EdTxLevel.TheElementDataRecord.EnableDeltaRecord(1f, 1000);

				equipment.DataIdsToDisplayInSummary.Add(galrotec.EdRxVoltage.Id);

			}

			new ElementControl(equipment, 0x3E7, CStr.Sensact.TestEmulateChanges              , CStr.Sensact.Test      , null                         , Function_Test     , "Control used in development phase to test scenario", true, NumberOnly_Test);
		}






		/// <summary>
		/// Accepts 0..255 and writes it to OdTestVersion, returning CommandExecuted; a parse
		/// failure or any exception returns BadArgument.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ZalmeMex.Elements.SomeEnum.SetValueCode Function_Test(string value)
		{
			try
			{
				uint intVal = 0;
				if (ZalmeMex.Elements.SomeFunctions.TryParseAndWriteUInt(value, ref intVal, 0, 255))
				{
					OdTestVersion.Write(intVal);

					return Elements.SomeEnum.SetValueCode.CommandExecuted;
				}
				else
					return Elements.SomeEnum.SetValueCode.BadArgument;


			}
			catch { }
			return Elements.SomeEnum.SetValueCode.BadArgument;


		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string NumberOnly_Test()
		{

			return OdTestVersion.ValueString;

		}

	}
}
