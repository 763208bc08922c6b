/*
 * Manages which rectifiers are held off automatically, and builds the element tables describing
 * each slave MCU node. SetOneRectifierOn takes one rectifier out of ListAutomaticRectifierOffId,
 * picking from the phase with the most present off rectifiers; SetNoRectifierOff empties that
 * list. The three Add...Table methods all accept slave numbers from 2 upward and map them to
 * MyNodesMcuSlave[numMcu - 2]. They register config, data and description elements on BindedEqu,
 * with indices derived from numMcu. The data elements read the slave's object dictionary through
 * delegates, so each value is fetched when it is evaluated rather than when the table is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Strings;
using ZalmeMex.Models;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
	public partial class ProxyDcSystemCar : ProxyDcSystem
	{
		/// <summary>
		/// Counts the present rectifiers in ListAutomaticRectifierOffId per phase, then removes one
		/// randomly chosen rectifier of the busiest phase from that list. Rectifiers that are not
		/// present are never counted or chosen. Any phase number other than 1 or 2 is counted under
		/// phase 3.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetOneRectifierOn()
		{
			int phase1Count = 0;
			int phase2Count = 0;
			int phase3Count = 0;
			foreach (uint rectifierId in ListAutomaticRectifierOffId)
			{
				ProxyRectifierCar proxyRectifierCar = ProxyCarOf(base.DicoOfRectifiers[rectifierId]);
				if (proxyRectifierCar.PhaseNumber == 1 && base.DicoOfRectifiers[rectifierId].Present)
				{
					phase1Count++;
				}
				else if (proxyRectifierCar.PhaseNumber == 2 && base.DicoOfRectifiers[rectifierId].Present)
				{
					phase2Count++;
				}
				else if (proxyRectifierCar.PhaseNumber != 1 && proxyRectifierCar.PhaseNumber != 2 && base.DicoOfRectifiers[rectifierId].Present)
				{
					phase3Count++;
				}
			}
			// Ties go to the lower phase, except that a tie between phases 1 and 2 falls to the
			// else branch and picks 2. With counts 3,1,3 the result is phase 1; with 2,2,1 it is
			// phase 2; with 1,2,4 it is phase 3. With all counts at zero the target is 2, and no
			// candidate can exist.
			int targetPhase;
			if (phase1Count > phase2Count)
			{
				targetPhase = ((phase3Count <= phase1Count) ? 1 : 3);
			}
			else
			{
				targetPhase = ((phase3Count > phase2Count) ? 3 : 2);
			}
			List<uint> candidates = new List<uint>();
			// Walks the dictionary keys rather than the off list, so candidates follow dictionary
			// order. Contains is a linear search of the off list for each key.
			foreach (uint key in base.DicoOfRectifiers.Keys)
			{
				// Candidates must match targetPhase exactly, unlike the counting loop, where every
				// phase number other than 1 or 2 counted as 3.
				if (base.DicoOfRectifiers[key].Present && ListAutomaticRectifierOffId.Contains(key) && ProxyCarOf(base.DicoOfRectifiers[key]).PhaseNumber == targetPhase)
				{
					candidates.Add(key);
				}
			}
			// With no candidate the off list is left unchanged, so the call does nothing.
			if (candidates.Count > 0)
			{
				// _rand.Next(Count) returns an index from 0 to Count - 1, so any candidate can be
				// chosen with equal chance.
				uint chosenId = candidates[_rand.Next(candidates.Count)];
				ListAutomaticRectifierOffId.Remove(chosenId);
				// Leaves the remaining ids in ascending order after the removal.
				ListAutomaticRectifierOffId.Sort();
			}
		}

		/// <summary>
		/// Empties the automatic-off list, so afterwards no rectifier is held off by this
		/// mechanism.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetNoRectifierOff()
		{
			ListAutomaticRectifierOffId.Clear();
		}

		/// <summary>
		/// Registers the configuration entries for one slave MCU: four dry-alarm conditions and one
		/// LVD/PLD driver-off condition. Each condition is an expression that starts as "False".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddMcuSlaveConfigTable(uint numMcu)
		{
			// numMcu is unsigned, so for 0 or 1 the value numMcu - 2 wraps to a number near
			// uint.MaxValue and already fails the first test. The accepted range is 2 to Count +
			// 1; with three slave nodes that is 2, 3 and 4.
			if (numMcu - 2 >= (uint)MyNodesMcuSlave.Count || numMcu < 2)
			{
				return;
			}
			// Config indices start at (13 + numMcu) * 100. For MCU 2 they are 1501 to 1504 and
			// 1508. Offsets 5 to 7 are left unused.
			uint baseIndex = (13 + numMcu) * 100;
			// Each element gets its own ExpressionEvalEqu instance, so editing one alarm condition
			// does not affect the others.
			ExpressionEvalEqu dryAlarm1Entry = new ExpressionEvalEqu(BindedEqu, "False");
			new ElementConfig(BindedEqu, baseIndex + 1, (IStrPtr)StrPtrWithParams.New(CStrDcSys.DryAlarmXBooleanCondition, 1uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneString, (IEntryW)dryAlarm1Entry);
			ExpressionEvalEqu dryAlarm2Entry = new ExpressionEvalEqu(BindedEqu, "False");
			new ElementConfig(BindedEqu, baseIndex + 2, (IStrPtr)StrPtrWithParams.New(CStrDcSys.DryAlarmXBooleanCondition, 2uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneString, (IEntryW)dryAlarm2Entry);
			ExpressionEvalEqu dryAlarm3Entry = new ExpressionEvalEqu(BindedEqu, "False");
			new ElementConfig(BindedEqu, baseIndex + 3, (IStrPtr)StrPtrWithParams.New(CStrDcSys.DryAlarmXBooleanCondition, 3uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneString, (IEntryW)dryAlarm3Entry);
			ExpressionEvalEqu dryAlarm4Entry = new ExpressionEvalEqu(BindedEqu, "False");
			new ElementConfig(BindedEqu, baseIndex + 4, (IStrPtr)StrPtrWithParams.New(CStrDcSys.DryAlarmXBooleanCondition, 4uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneString, (IEntryW)dryAlarm4Entry);
			// Takes a plain label with no number parameter, unlike the dry alarms, and sits at
			// offset 8.
			ExpressionEvalEqu lvdPldDriverOffEntry = new ExpressionEvalEqu(BindedEqu, "False");
			new ElementConfig(BindedEqu, baseIndex + 8, (IStrPtr)CStrDcSys.LvdPldDriverOffBooleanCondition, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneString, (IEntryW)lvdPldDriverOffEntry);
		}

		/// <summary>
		/// Registers the live data of one slave MCU: packed digital inputs, voltage senses, two
		/// temperatures and the shunt voltage. These are placed at (3 + numMcu) * 100 plus fixed
		/// offsets. For MCU 2 the range runs from 501 to 541.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddMcuSlaveDataTable(uint numMcu)
		{
			if (numMcu - 2 >= (uint)MyNodesMcuSlave.Count || numMcu < 2)
			{
				return;
			}
			uint baseIndex = (3 + numMcu) * 100;
			// Captured by every delegate below, so each later evaluation reads this node's current
			// object dictionary values.
			NodeMcu theSlave = MyNodesMcuSlave[(int)(numMcu - 2)];
			// Shows one byte holding eight digital inputs as a decimal number with invariant
			// culture; inputs 1 and 3 set (0x05) show as "5". Both delegates return the same text.
			new ElementData(BindedEqu, baseIndex + 1, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXDigitalInputX, numMcu, 1uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneNumber, delegate
			{
				byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs1To8;
				return inputs.ToString(CultureInfo.InvariantCulture);
			}, delegate
			{
				byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs1To8;
				return inputs.ToString(CultureInfo.InvariantCulture);
			}, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, baseIndex + 2, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXDigitalInputX, numMcu, 2uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneNumber, delegate
			{
				byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs9To16;
				return inputs.ToString(CultureInfo.InvariantCulture);
			}, delegate
			{
				byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs9To16;
				return inputs.ToString(CultureInfo.InvariantCulture);
			}, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, baseIndex + 3, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXDigitalInputX, numMcu, 3uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneNumber, delegate
			{
				byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs17To24;
				return inputs.ToString(CultureInfo.InvariantCulture);
			}, delegate
			{
				byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs17To24;
				return inputs.ToString(CultureInfo.InvariantCulture);
			}, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, baseIndex + 4, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXDigitalInputX, numMcu, 4uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneNumber, delegate
			{
				byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs25To32;
				return inputs.ToString(CultureInfo.InvariantCulture);
			}, delegate
			{
				byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs25To32;
				return inputs.ToString(CultureInfo.InvariantCulture);
			}, RecordMode.DisabledByDefault);
			// Only the listed MCU models get the four further input bytes, covering inputs 33 to
			// 64, at offsets 5 to 8. These use the NoneString unit, where the first four use
			// NoneNumber.
			if (McuModel == PellaNors.MCU30110M6 || McuModel == PellaNors.MCU3096 || McuModel == PellaNors.MCU30125 || McuModel == PellaNors.MCU0024 || McuModel == PellaNors.MCU3048M6)
			{
				new ElementData(BindedEqu, baseIndex + 5, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXDigitalInputX, numMcu, 5uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneString, delegate
				{
					byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs33To40;
					return inputs.ToString(CultureInfo.InvariantCulture);
				}, delegate
				{
					byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs33To40;
					return inputs.ToString(CultureInfo.InvariantCulture);
				}, RecordMode.DisabledByDefault);
				new ElementData(BindedEqu, baseIndex + 6, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXDigitalInputX, numMcu, 6uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneString, delegate
				{
					byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs41To48;
					return inputs.ToString(CultureInfo.InvariantCulture);
				}, delegate
				{
					byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs41To48;
					return inputs.ToString(CultureInfo.InvariantCulture);
				}, RecordMode.DisabledByDefault);
				new ElementData(BindedEqu, baseIndex + 7, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXDigitalInputX, numMcu, 7uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneString, delegate
				{
					byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs49To56;
					return inputs.ToString(CultureInfo.InvariantCulture);
				}, delegate
				{
					byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs49To56;
					return inputs.ToString(CultureInfo.InvariantCulture);
				}, RecordMode.DisabledByDefault);
				new ElementData(BindedEqu, baseIndex + 8, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXDigitalInputX, numMcu, 8uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.NoneString, delegate
				{
					byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs57To64;
					return inputs.ToString(CultureInfo.InvariantCulture);
				}, delegate
				{
					byte inputs = theSlave.TheObjDictStdLandatraEntry.DigitalInputs57To64;
					return inputs.ToString(CultureInfo.InvariantCulture);
				}, RecordMode.DisabledByDefault);
			}
			// Scales the raw reading by 3/655 with integer division, truncating the fraction, then
			// divides by 100 and prints two decimals. A raw value of 65500 gives 196500 / 655 =
			// 300, shown as "3.00".
			new ElementData(BindedEqu, baseIndex + 21, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXVoltageSense, numMcu), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.Volt, delegate
			{
				uint voltage = theSlave.TheObjDictStdLandatraEntry.VoltageSense * 3u / 655u;
				return $"{(double)voltage / 100.0:0.00}";
			}, delegate
			{
				uint voltage = theSlave.TheObjDictStdLandatraEntry.VoltageSense * 3u / 655u;
				return $"{(double)voltage / 100.0:0.00}";
			}, RecordMode.DisabledByDefault);
			// Voltage senses 1 to 3 sit at offsets 22 to 24 and use the same scaling as the main
			// sense at offset 21.
			new ElementData(BindedEqu, baseIndex + 22, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXVoltageSenseX, numMcu, 1uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.Volt, delegate
			{
				uint voltage = theSlave.TheObjDictStdLandatraEntry.VoltageSense1 * 3u / 655u;
				return $"{(double)voltage / 100.0:0.00}";
			}, delegate
			{
				uint voltage = theSlave.TheObjDictStdLandatraEntry.VoltageSense1 * 3u / 655u;
				return $"{(double)voltage / 100.0:0.00}";
			}, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, baseIndex + 23, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXVoltageSenseX, numMcu, 2uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.Volt, delegate
			{
				uint voltage = theSlave.TheObjDictStdLandatraEntry.VoltageSense2 * 3u / 655u;
				return $"{(double)voltage / 100.0:0.00}";
			}, delegate
			{
				uint voltage = theSlave.TheObjDictStdLandatraEntry.VoltageSense2 * 3u / 655u;
				return $"{(double)voltage / 100.0:0.00}";
			}, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, baseIndex + 24, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXVoltageSenseX, numMcu, 3uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.Volt, delegate
			{
				uint voltage = theSlave.TheObjDictStdLandatraEntry.VoltageSense3 * 3u / 655u;
				return $"{(double)voltage / 100.0:0.00}";
			}, delegate
			{
				uint voltage = theSlave.TheObjDictStdLandatraEntry.VoltageSense3 * 3u / 655u;
				return $"{(double)voltage / 100.0:0.00}";
			}, RecordMode.DisabledByDefault);
			// Scales the raw temperature by 103/100 with integer division, truncating the result.
			// A raw 50 gives 5150 / 100 = 51.
			new ElementData(BindedEqu, baseIndex + 31, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXTemperatureX, numMcu, 1uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.Degree, delegate
			{
				uint temperature = theSlave.TheObjDictStdLandatraEntry.Temperature1 * 103 / 100;
				return temperature.ToString(CultureInfo.InvariantCulture);
			}, delegate
			{
				uint temperature = theSlave.TheObjDictStdLandatraEntry.Temperature1 * 103 / 100;
				return temperature.ToString(CultureInfo.InvariantCulture);
			}, RecordMode.DisabledByDefault);
			new ElementData(BindedEqu, baseIndex + 32, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXTemperatureX, numMcu, 2uL), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.Degree, delegate
			{
				uint temperature = theSlave.TheObjDictStdLandatraEntry.Temperature2 * 103 / 100;
				return temperature.ToString(CultureInfo.InvariantCulture);
			}, delegate
			{
				uint temperature = theSlave.TheObjDictStdLandatraEntry.Temperature2 * 103 / 100;
				return temperature.ToString(CultureInfo.InvariantCulture);
			}, RecordMode.DisabledByDefault);
			// Reported in millivolts at offset 41.
			new ElementData(BindedEqu, baseIndex + 41, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXShuntVoltage, numMcu), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, SomeEnum.Unit.mVolt, delegate
			{
				// The cast keeps the low 16 bits as a signed value, so a negative shunt voltage
				// stored as 65535 shows as -1.
				short shuntVoltage = (short)theSlave.TheObjDictStdLandatraEntry.ShuntVoltage;
				return shuntVoltage.ToString(CultureInfo.InvariantCulture);
			}, delegate
			{
				short shuntVoltage = (short)theSlave.TheObjDictStdLandatraEntry.ShuntVoltage;
				return shuntVoltage.ToString(CultureInfo.InvariantCulture);
			}, RecordMode.DisabledByDefault);
		}

		/// <summary>
		/// Registers the identity strings of one slave MCU. These use the same guard and the same
		/// (3 + numMcu) * 100 base as the data table, but as description elements. Offset 5 is
		/// skipped.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddMcuSlaveDescriptionTable(uint numMcu)
		{
			if (numMcu - 2 >= (uint)MyNodesMcuSlave.Count || numMcu < 2)
			{
				return;
			}
			uint baseIndex = (3 + numMcu) * 100;
			NodeMcu nodeMcu = MyNodesMcuSlave[(int)(numMcu - 2)];
			new ElementDescription(BindedEqu, baseIndex + 1, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXProductName, numMcu), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, nodeMcu.ProductName);
			new ElementDescription(BindedEqu, baseIndex + 2, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXHardwareReference, numMcu), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, nodeMcu.HwInfo);
			new ElementDescription(BindedEqu, baseIndex + 3, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXHardwareRevision, numMcu), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, nodeMcu.HwRev);
			new ElementDescription(BindedEqu, baseIndex + 4, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXSoftwareReference, numMcu), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, nodeMcu.SwInfo);
			new ElementDescription(BindedEqu, baseIndex + 6, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXSerialNumber, numMcu), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, nodeMcu.SerialNumber);
			// The manufacturing ids and dates come from the object dictionary entry as IEntry
			// objects, not from NodeMcu properties like the fields above.
			new ElementDescription(BindedEqu, baseIndex + 7, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXManufacturingId, numMcu), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, (IEntry)nodeMcu.TheObjDictStdLandatraEntry.MfgIds);
			new ElementDescription(BindedEqu, baseIndex + 8, (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUXManufacturingDate, numMcu), (IStrPtr)StrPtrWithParams.New(CStrDcSys.MCUX, numMcu), (IStrPtr)null, (IEntry)nodeMcu.TheObjDictStdLandatraEntry.MfgDates);
		}
	}
}
