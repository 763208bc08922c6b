/*
 * Refreshes a DC system proxy on each slow cycle. RefreshSlow marks the system absent and stops
 * early if the master MCU is required but unavailable. Otherwise it runs a fixed sequence of steps
 * that read CANopen object values from the master and slave MCU nodes or from each rectifier
 * proxy. These steps combine the readings into rectifier counts, currents, powers, voltages,
 * battery test state and autonomy, and write commands back: LVD lock state, per-rack remote-off
 * bitmasks and a voltage setpoint offset. The steps share state through properties, so their order
 * matters: UpdateMeasurements sets the bus voltage and battery current that UpdateSumOfCurPow
 * multiplies. UpdateRectifierNumbers reads the forced-off lists that ManageRemoteOff rebuilt on
 * the previous refresh.
 */
#region Using directives

using System;
using System.Collections.Generic;

using ZalmeMex.Equipments;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Models;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.Strings;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Elements;
using ZalmeMex.Features.Debug;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;

#endregion

namespace ZalmeMex.Devices.CanOpen.Landatra {
	public partial class ProxyDcSystemCar : ProxyDcSystem {

		#region Update/Refresh

		/// <summary>
		/// Counts rectifiers by status and publishes the totals. In MCU mode with analog rectifier
		/// info, the totals come from the master plus every non-null slave. Otherwise each
		/// rectifier proxy is classified, and rescue-branch units go into the separate DcPowered
		/// totals. Each present unit lands in exactly one status bucket, in priority order
		/// RemoteOff, DcFail, AcFail, then active. Ovt is counted on its own. A missing or non-Car
		/// proxy throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateRectifierNumbers() {
			uint numberRectPresent = 0;
			uint numberRectAbsent = 0;
			uint numberRectActive = 0;
			uint numberRectAcFail = 0;
			uint numberRectDcFail = 0;
			uint numberRectRemoteOff = 0;
			uint numberRectOvt = 0;
			uint numberDcPoweredRectPresent = 0;
			uint numberDcPoweredRectActive = 0;
			uint numberDcPoweredRectInputFail = 0;
			uint numberDcPoweredRectRemoteOff = 0;
			uint numberDcPoweredRectOvt = 0;
			uint numberDcPoweredRectDcFail = 0;

			if ((ProxyOptions.ModeWithMcu) && (ProxyOptions.McuHasAnalogRectifierInfo)) {
				// An invalid reading leaves the previous per-rack maximum in place. That value
				// also drives the rack arithmetic in ManageRemoteOff.
				if (MyNodeMcuMaster.CoNumberRectMax.Valid) {
					NumberRectMaxByRack = MyNodeMcuMaster.CoNumberRectMax.Value;
				}
				numberRectPresent = MyNodeMcuMaster.CoNumberRectPresent.Value;
				numberRectAbsent = MyNodeMcuMaster.CoNumberRectAbsent.Value;
				numberRectActive = MyNodeMcuMaster.CoNumberRectActive.Value;
				numberRectAcFail = MyNodeMcuMaster.CoNumberRectAcFail.Value;
				numberRectDcFail = MyNodeMcuMaster.CoNumberRectDcFail.Value;
				numberRectRemoteOff = MyNodeMcuMaster.CoNumberRectRemoteOff.Value;
				numberRectOvt = MyNodeMcuMaster.CoNumberRectOvt.Value;
				foreach(NodeMcu mcuSlave in MyNodesMcuSlave) {
					if (mcuSlave != null) {
						numberRectPresent += mcuSlave.CoNumberRectPresent.Value;
						numberRectAbsent += mcuSlave.CoNumberRectAbsent.Value;
						numberRectActive += mcuSlave.CoNumberRectActive.Value;
						numberRectAcFail += mcuSlave.CoNumberRectAcFail.Value;
						numberRectDcFail += mcuSlave.CoNumberRectDcFail.Value;
						numberRectRemoteOff += mcuSlave.CoNumberRectRemoteOff.Value;
						numberRectOvt += mcuSlave.CoNumberRectOvt.Value;
					}
				}
				
				// On this model, rectifiers with ids beyond the MCU-managed racks are counted from
				// their own proxies and added to the MCU totals. Example: with 2 racks of 6, ids
				// 13 and up are counted here, while id 12 stays with the MCU figures.
				if (McuModel == PellaNors.MCU3048M6) {
					foreach (uint rectId in DicoOfRectifiers.Keys) {
						if (rectId > _numberOfRackWithMcu*NumberRectMaxByRack) {
							if (DicoOfRectifiers[rectId].Present) { // Rectifier added
								numberRectPresent++;
								ProxyRectifierCar p = (DicoOfRectifiers[rectId].Proxy as ProxyRectifierCar);
								if (p == null) {
									throw new Exception("Proxy is null");
								}

								if (p.RemoteOff) {
									numberRectRemoteOff++;
								}
								else if (p.DcFail) {
									numberRectDcFail++;
								}
								else if (p.AcFail) {
									numberRectAcFail++;
								}
								else {
									numberRectActive++;
								}

								if (p.Ovt) {
									numberRectOvt++;
								}
							}
						}
					}
				}
			}
			else {
				foreach (uint rectId in DicoOfRectifiers.Keys) {
					ProxyRectifierCar p = (DicoOfRectifiers[rectId].Proxy as ProxyRectifierCar);
					if (p == null) {
						throw new Exception("Proxy is null");
					}

					if (p.IsInRescueBranch == false) {
						if (DicoOfRectifiers[rectId].Present) {
							numberRectPresent++;
							if (p.RemoteOff) {
								numberRectRemoteOff++;
							}
							else if (p.DcFail) {
								numberRectDcFail++;
							}
							else if (p.AcFail) {
								numberRectAcFail++;
							}
							else {
								numberRectActive++;
							}
							if (p.Ovt) {
								numberRectOvt++;
							}
						}
					}
					else {
						if (DicoOfRectifiers[rectId].Present) {
							numberDcPoweredRectPresent++;
							if (p.RemoteOff) {
								numberDcPoweredRectRemoteOff++;
							}
							else if (p.DcFail) {
								numberDcPoweredRectDcFail++;
							}
							else if (p.AcFail) {
								numberDcPoweredRectInputFail++;
							}
							else {
								numberDcPoweredRectActive++;
							}
							if (p.Ovt) {
								numberDcPoweredRectOvt++;
							}
						}
					}
				}
			}
			// The old values are kept before overwriting so that changes between two refreshes can
			// be detected.
			NumberRectPresentPrevious = NumberRectPresent;
			NumberRectPresent = numberRectPresent;
			NumberRectAbsent = numberRectAbsent;
			NumberRectActivePrevious = NumberRectActive;
			NumberRectActive = numberRectActive;
			NumberRectAcFail = numberRectAcFail;

			// The remote-off count is never lower than the automatic-off list plus the
			// condition-forced list. Both sides are widened to long for Math.Max. Example: the MCU
			// reports 1, the lists hold 2 and 1, so the count is 3.
			NumberRectRemoteOff = (uint)Math.Max((long)numberRectRemoteOff, (long)(ListAutomaticRectifierOffId.Count + ListForcedOffRectifierWithCondition.Count));
			// Remote-off units are taken out of the DC-fail count, which is clamped at zero rather
			// than letting the uint subtraction wrap. Example: 5 DC fail with 3 remote off gives
			// 2; with 6 remote off it gives 0.
			if (NumberRectRemoteOff <= numberRectDcFail) {
				NumberRectDcFail = numberRectDcFail - NumberRectRemoteOff;
			}
			else {
				NumberRectDcFail = 0;
			}
			
			NumberRectOvt = numberRectOvt;
			NumberDcPoweredRectPresent = numberDcPoweredRectPresent;
			NumberDcPoweredRectActive = numberDcPoweredRectActive;
			NumberDcPoweredRectInputFail = numberDcPoweredRectInputFail;
			NumberDcPoweredRectRemoteOff = numberDcPoweredRectRemoteOff;
			NumberDcPoweredRectOvt = numberDcPoweredRectOvt;
			NumberDcPoweredRectDcFail = numberDcPoweredRectDcFail;
		}

		/// <summary>
		/// Sums maximum current, maximum power and output current over every rectifier proxy.
		/// Rescue-branch units feed the Converter totals and all others feed the main totals.
		/// Powers are then derived from MyDcOutput.Voltage and MyBattery.Current, so
		/// UpdateMeasurements must have run first in the same refresh.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateSumOfCurPow() {
			float iOut = 0;
			float powOutMax = 0;
			float curOutMax = 0;
			float powOutMaxConverter = 0;
			float curOutMaxConverter = 0;
			float iOutConverter = 0;

			foreach (Rectifier rect in DicoOfRectifiers.Values) {
				ProxyRectifierCar pr = rect.Proxy as ProxyRectifierCar;
				if (pr == null) {
					throw new Exception("Proxy Car is Null");
				}
				if (pr.IsInRescueBranch) {
					curOutMaxConverter += pr.OutputCurrentMax.Value;
					powOutMaxConverter += pr.OutputPowerMax.Value;
					iOutConverter += pr.OutputCurrent.Value;
				}
				else {
					curOutMax += pr.OutputCurrentMax.Value;
					powOutMax += pr.OutputPowerMax.Value;
					iOut += pr.OutputCurrent.Value;
				}
			}

			MyDcOutput.PowerMax = powOutMax;
			MyDcOutput.CurrentMax = curOutMax;
			MyDcOutput.Current = iOut;

			MyDcOutput.ConverterPowerMax = powOutMaxConverter;
			MyDcOutput.ConverterCurrentMax = curOutMaxConverter;
			MyDcOutput.ConverterCurrent = iOutConverter;

			MyDcOutput.Power = MyDcOutput.Voltage * MyDcOutput.Current;
			MyBattery.Power = MyDcOutput.Voltage * MyBattery.Current;
			MyDcOutput.ConverterPower = MyDcOutput.Voltage * MyDcOutput.ConverterCurrent;

			// Example: rectifiers delivering 50 A with a battery current of 10 A give a load
			// current of 40 A.
			MyDcOutput.CurrentLoad = MyDcOutput.Current - MyBattery.Current;
			MyDcOutput.PowerLoad = MyDcOutput.Voltage * MyDcOutput.CurrentLoad;

			// The 0.1 threshold prevents dividing by a near-zero capacity. With no capacity the
			// load reads 100. Example: 1200 W out of 4800 W gives 25.
			if (Math.Abs(MyDcOutput.PowerMax) > 0.1f) {
				// System load is a percentage of the System PowerMax
				DcSystemLoad = MyDcOutput.Power * 100 / MyDcOutput.PowerMax;
			}
			else {
				DcSystemLoad = 100;
			}
		}

		/// <summary>
		/// In MCU mode, reads bus voltage, battery string currents, temperature, sensed voltages,
		/// ambient temperature and humidity from the master and slaves. Without an MCU, the bus
		/// voltage is the mean output voltage of the present rectifiers.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateMeasurements() {
			if (ProxyOptions.ModeWithMcu) {
				MyDcOutput.Voltage = MyNodeMcuMaster.CoVbus.Value;
				MyBattery.CurrentString1 = MyNodeMcuMaster.CoIBat.Value;
				// Strings 2 and 3 are read from the first and second slave. Each is read only when
				// the battery has that many strings and the slave's reading is valid; otherwise it
				// is set to 0. The matching shunt rating is pushed to that slave's configuration
				// entry.
				if(McuModel == PellaNors.MCU3048M6) {
					if (MyNodesMcuSlave.Count > 0) {
						if (MyBattery.NumberOfString > 1 && MyNodesMcuSlave[0].CoIBat.Valid) {
							MyBattery.CurrentString2 = MyNodesMcuSlave[0].CoIBat.Value;
							CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBattery.Shunt2RatingAt60Mv,
								  MyNodesMcuSlave[0].CoConfConfShuntCurrentMax1);
						}
						else {
							MyBattery.CurrentString2 = 0;
						}
					}
					if (MyNodesMcuSlave.Count > 1) {
						if (MyBattery.NumberOfString > 2 && MyNodesMcuSlave[1].CoIBat.Valid) {
							MyBattery.CurrentString3 = MyNodesMcuSlave[1].CoIBat.Value;
							CanOpenNode.CheckAndUpdateIfNecessary(DcSysModel.MyConfigBattery.Shunt3RatingAt60Mv,
								MyNodesMcuSlave[1].CoConfConfShuntCurrentMax1);
						}
						else {
							MyBattery.CurrentString3 = 0;
						}
					}
        }
				else {
					MyBattery.CurrentString2 = 0;
					MyBattery.CurrentString3 = 0;
				}
				MyBattery.Current = MyBattery.CurrentString1 + MyBattery.CurrentString2 + MyBattery.CurrentString3;

				MyBattery.Temperature = MyNodeMcuMaster.CoTempBat.Value;

				// BatteryCustomStatus is refreshed here, before the polarity checks below test its
				// alarm bits.
				if (MyNodeMcuMaster.CalnoraOd != null) {
					_vSense4 = MyNodeMcuMaster.CalnoraOd.OdVsymFiltered.Value;
					_vSense5 = MyNodeMcuMaster.CalnoraOd.OdV241Filtered.Value;
					_vSense6 = MyNodeMcuMaster.CalnoraOd.OdCalnoraSymDischargeResistor.Value;
					MyBattery.BatteryCustomStatus.Value = MyNodeMcuMaster.CalnoraOd.OdBattInfo.Value;
				}

				// Read BatteryStatus before reading CoVBat1 to avoid Vsense1 to equal 0 (if we read CoVBat1 first, if any polarity alarm occurs between
				// now and the next time UpdateMeasurements() is called, the voltage would not equal -1 --
				// (if we read BatteryStatus first, if default occurs after, well.. we'll cath default next time) 
				if (MyBattery.BatteryCustomStatus.Bat1PolAlarm == true) {
					// The value -1 stands in for a string whose polarity alarm is set, in place of
					// a voltage reading.
					_vSense1 = -1;
				}
				else {
					_vSense1 = MyNodeMcuMaster.CoVBat1.Value;
				}
				if (MyBattery.BatteryCustomStatus.Bat2PolAlarm == true) {
					_vSense2 = -1;
				}
				else {
					_vSense2 = MyNodeMcuMaster.CoVBat2.Value;
				}
				_vSense3 = MyNodeMcuMaster.CoVBat3.Value;
				_temperatureAmbient = MyNodeMcuMaster.CoTempAmb.Value;
				_humidity = MyNodeMcuMaster.CoRelHumidity.Value;
			}
			else {
				float sum = 0;
				uint nb = 0;
				// Example: two present rectifiers at 53.8 V and 54.2 V give 54.0 V. With none
				// present the voltage is 0.
				foreach (Rectifier r in DicoOfRectifiers.Values) {
					if (r.Present) {
						ProxyRectifierCar prr = r.Proxy as ProxyRectifierCar;
						if (prr == null) {
							throw new Exception("Proxy Car is Null");
						}
						sum += prr.OutputVoltage.Value;
						nb++;
					}
				}
				if (nb > 0) {
					MyDcOutput.Voltage = sum / nb;
				}
				else {
					MyDcOutput.Voltage = 0;
				}
			}
		}

		/// <summary>
		/// Acts only when the MCU manages the battery. For the three listed models, a forced LVD
		/// opening is cancelled once AlarmVector(17, _alarmVector) is false and more than 15000
		/// ticks have passed since the force began. Cancelling also logs a major event.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CheckLvdState() {
			if (ProxyOptions.McuManageBattery) {
				if (MyBattery.ForceOpenLvd) {
					if ((McuModel == PellaNors.MCU0948M4) ||
						(McuModel == PellaNors.MCU0548M4) ||
						(McuModel == PellaNors.MCU0948M4Ng)) {
						if (AlarmVector(17, _alarmVector) == false) {
							if ((TimeMgr.CachedTickCount - MyBattery.TickLastForceOpen) > 15000) {
								MyBattery.ForceOpenLvd = false;
								DCsyst.AddEvent(new ElementEvent(0, CStr.CStrDcSys.LvdClosedImpossibleToOpenElectronicLvd, CStr.CStrDcSys.Lvd,
									null, SomeEnum.SeverityType.Major, SomeEnum.EventType.Information));
							}
						}
					}
				}

				// The lock command is written only when the wanted open, unlock or PLD state
				// differs from the state the master holds, so nothing is resent while the states
				// match.
				if (((MyBattery.MustOpenLvd || MyBattery.ForceOpenLvd) != MyNodeMcuMaster.MustOpenLvd)
						|| (MyBattery.MustUnlockLvd != MyNodeMcuMaster.MustUnlockLvd)
						|| (MustCommandPld != MyNodeMcuMaster.MustCommandPld)) {
					MyNodeMcuMaster.WriteLvdLockCommand(MyBattery.MustOpenLvd || MyBattery.ForceOpenLvd,
						MyBattery.MustUnlockLvd, MustCommandPld);
				}
			}
		}

		/// <summary>
		/// Picks the forced-off list from the PLC condition, then runs SmartMonitoring. It builds
		/// one remote-off bitmask per MCU rack from the automatic list when smart mode is on, or
		/// from the forced list otherwise. With analog remote management, it writes rack 0 to the
		/// master and rack i to slave i-1.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ManageRemoteOff() {
			if (ListForcedRectifierOffId.Count > 0) {
				PlcConditionForcedRemoteOff = EvalRemoteOffCondition.GetBoolFromEval();
				if (PlcConditionForcedRemoteOff) {
					// The list reference itself is shared, not copied, so later changes to
					// ListForcedRectifierOffId show through.
					ListForcedOffRectifierWithCondition = ListForcedRectifierOffId;
				}
				else {
					ListForcedOffRectifierWithCondition = ListEmpty;
				}
			}
			else {
				ListForcedOffRectifierWithCondition = ListEmpty;
			}

			SmartMonitoring();

			int[] listOfNumbersRackValue = new int[_numberOfRackWithMcu];
			for(int i = 0; i < listOfNumbersRackValue.Length; i++) {
				listOfNumbersRackValue[i] = 0;
			}
			List<uint> toSend = (_smartRectOn ? ListAutomaticRectifierOffId : ListForcedOffRectifierWithCondition);
			foreach(uint rectId in toSend) {
				// With a per-rack size of 0 no rack can be computed, so no bit is set.
				if (DicoOfRectifiers.ContainsKey(rectId) && NumberRectMaxByRack != 0) {
					// Ids are 1-based within racks. Example: with 6 per rack, id 8 gives rack 1,
					// position 2 and bit value 2, while id 6 gives rack 0 and bit value 32. Ids
					// whose rack lies beyond the array are ignored.
					int rackNumber = (int)((rectId - 1) / NumberRectMaxByRack);
					int value = (int)(rectId - NumberRectMaxByRack * rackNumber);
					if (listOfNumbersRackValue.Length > rackNumber) {
						listOfNumbersRackValue[rackNumber] += 1 << (int)(value - 1);
					}
				}
			}

			if ((ProxyOptions.ModeWithMcu) && (ManageRemoteWithAnalog)) {
				CanOpenNode.CheckAndUpdateIfNecessary((uint)listOfNumbersRackValue[0], MyNodeMcuMaster.CoRectRemoteOff);

				for(int i = 1; i < listOfNumbersRackValue.Length; i++) {
					// Null slave entries are skipped, so their racks receive no update.
					if (MyNodesMcuSlave[i - 1] != null) {
						CanOpenNode.CheckAndUpdateIfNecessary((uint)listOfNumbersRackValue[i],
							MyNodesMcuSlave[i - 1].CoRectRemoteOff);
					}
				}
			}
		}

		/// <summary>
		/// Returns the rectifier's proxy as ProxyRectifierCar and throws if the proxy is null or of
		/// another type.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ProxyRectifierCar ProxyCarOf(Rectifier rect) {
			ProxyRectifierCar pcar = rect.Proxy as ProxyRectifierCar;
			if (pcar == null) {
				throw new Exception("Proxy Cordex is null");
			}
			return pcar;
		}

		/// <summary>
		/// Runs on MCU3048M6 only, at most once per 3-second timer. It adjusts a voltage setpoint
		/// offset from how far string 2 and string 3 currents exceed their charge limits. The
		/// offset is written to the master on every pass.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CheckCurrentLimitationOnOtherShunts() {
			if (ProxyOptions.ModeWithMcu && (McuModel == PellaNors.MCU3048M6)) {
				if (_timerRegulationLoopOtherShunts == null || _timerRegulationLoopOtherShunts.TimeIsUp) {
					_timerRegulationLoopOtherShunts = new WaitForTicks(new TimeSpan(0, 0, 3));

					float limitCurrentString2 = MyBattery.CurrentString2 - DcSysModel.MyConfigBattery.ChLim2;
					float limitCurrentString3 = MyBattery.CurrentString3 - DcSysModel.MyConfigBattery.ChLim3;
					// The margin is the shunt rating divided by 200. Example: a 600 A shunt gives
					// 3 A, so a string at 24 A against a 20 A limit exceeds it by 4 and triggers a
					// decrease.
					float iNtMaxString2 = DcSysModel.MyConfigBattery.Shunt2RatingAt60Mv / 200;
          float iNtMaxString3 = DcSysModel.MyConfigBattery.Shunt3RatingAt60Mv / 200;

					// Decreasing voltage of MAX 0.04 V every 3 seconds if max allowed current is ReachedShunt2 or 3
					if (limitCurrentString2 > iNtMaxString2 ||  limitCurrentString3 > iNtMaxString3) {
						// The offset stops falling once it is at or below -10.
						if (_compasVoltageConsigneOffset > -10) {
							_compasVoltageConsigneOffset -= 0.04f;
						}
					}
					// Increasing voltage to 0 if not limitation is reached on all shunts
					else if (Math.Abs(_compasVoltageConsigneOffset) > 0.01f) {
						// It recovers by 0.03 per pass, capped at 0, only when both strings are
						// under their limits. An excess between zero and the margin holds the
						// offset steady.
						if ((limitCurrentString2 < 0) && (limitCurrentString3 < 0)) {
							_compasVoltageConsigneOffset += 0.03f;
							if (_compasVoltageConsigneOffset > 0) {
								_compasVoltageConsigneOffset = 0;
							}
						}
					}
					MyNodeMcuMaster.CoCompasVoltageSetpointOffset.Value = _compasVoltageConsigneOffset;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void RefreshSlow() {
			if (ProxyOptions.ModeWithMcu) {
				if (MyNodeMcuMaster == null || MyNodeMcuMaster.IsAvailable == false) {
					MyDcSystem.Present = false;
					return;
				}
			}
			MyDcSystem.Present = true;

			SendHeartBeats();

			UpdateRectifierPresence();
			CheckForDcModeChange();
			// Runs before ManageRemoteOff, so it sees the forced-off lists from the previous
			// refresh.
			UpdateRectifierNumbers();

			if (ProxyOptions.ModeWithMcu) {
				MyPreviousDcMode = (DCMode)MyNodeMcuMaster.CoPreviousDcMode.Value;

				_alarmVector = MyNodeMcuMaster.CoAlarmStateVector.Value;

				if (McuModel == PellaNors.MCU300Vdc) {
					// Tick differences are divided by 60000 and truncated. Example: 185000 ticks
					// gives 3 minutes.
					MinutesSinceLastAcFailBegin = (uint)((TimeMgr.CachedTickCount - TickstampLastMainsFailStart) / (60 * 1000));
					MinutesSinceLastAcFailEnd = (uint)((TimeMgr.CachedTickCount - TickstampLastMainsFailEnd) / (60 * 1000));
				}
				else {
					MinutesSinceLastAcFailBegin = MyNodeMcuMaster.CoMinutesSinceLastAcFailBegin.Value;
					MinutesSinceLastAcFailEnd = MyNodeMcuMaster.CoMinutesSinceLastAcFailEnd.Value;
				}


				// The timer is reset before integration so the next update waits a full period.
				if (WaitTimeoutBatteryIntegration.TimeIsUp) {
					ResetWaitTimeoutBatteryIntegration();
					DateTime startTime = new DateTime(1900, 1, 1);
					UpdateCurrentIntegrationInfo(startTime);
				}

				// After a test ends, the result is taken once the MCU state is valid. The low
				// nibble holds string 1 and the high nibble holds string 2, the latter used only
				// with the two-string option. Example: 0x31 gives 1 and 3. Until the state is
				// valid, a refresh is requested and the flag stays set for the next call.
				if (_hasJustExitedBattTestMode) {

					if (MyNodeMcuMaster != null && MyNodeMcuMaster.CoBatteryTestState.Valid) {
						BatteryTestState res = BatteryTestState.NeverTested;
						if (_lastBatTestOptions == 0 || _lastBatTestOptions == BatTestOptions.Bat1) {
							res = GetBatTestResultWithFailedFiltered((BatteryTestState)((uint)MyNodeMcuMaster.CoBatteryTestState.Value & 0x0f));
							MyBatteryTestState = res;
						}
						else if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt && _lastBatTestOptions == BatTestOptions.Bat2) {
							res = GetBatTestResultWithFailedFiltered((BatteryTestState)(((uint)MyNodeMcuMaster.CoBatteryTestState.Value & 0xf0) >> 4));
							MyBatteryTestState2 = res;
						}

						IStrPtr commonPtr = StrPtr.NewCheckForParams(ExtraInfos(new List<uint> { 73, 74, 75, 76 }));
										MyDcSystem.AddEvent(new ElementEvent(0, new StrPtrEventName(CStr.CStrDcSys.BatteryTestResult,
																							BatteryTestStateToString(res),
																										commonPtr),
																							CStr.CStrDcSys.BatteryTest, null, SeverityType.None, EventType.Information));
						_hasJustExitedBattTestMode = false;
					}
					else if (MyNodeMcuMaster != null)
						MyNodeMcuMaster.CoBatteryTestState.AskRefresh();
				}
				else if (MyDcMode == DCMode.BatteryTest) {
					if (_lastBatTestOptions == 0 || _lastBatTestOptions == BatTestOptions.Bat1) {
						MyBatteryTestState = BatteryTestState.OnGoing;
					}
					else if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt && _lastBatTestOptions == BatTestOptions.Bat2) {
						MyBatteryTestState2 = BatteryTestState.OnGoing;
					}
				}
				else if (MyBatteryTestState == BatteryTestState.OnGoing) {
					MyBatteryTestState = BatteryTestState.FailedCanceled;
				}
				else if (MyBatteryTestState2 == BatteryTestState.OnGoing) {
					MyBatteryTestState2 = BatteryTestState.FailedCanceled;
				}
			}

      // These steps run on every refresh in both modes. UpdateMeasurements must precede
      // UpdateSumOfCurPow, whose powers use the voltage and battery current it sets.
      UpdateMeasurements();
			ManageRectifiersIfNoMcu();
			UpdateAcPhaseInfo();
			UpdateSumOfCurPow();
			CheckLvdState();
			UpdateRelaysOnMcuMaster();
			ManageRemoteOff();
			CheckCurrentLimitationOnOtherShunts();
			CheckForCronBatteryTest();
			SynchronizeConfigWithMCUMaster();
			ManageLvd();
			SynchronizeMcuSlaveRelays();

			// The bus voltage is broadcast only in full-CAN mode without an MCU, and never for
			// DcSystem6X1500W24V.
			if (!ProxyOptions.ModeWithMcu && ProxyOptions.ModeFullCan && DcSysModel != DcSystemModel.DcSystem6X1500W24V) {
				SendTPdoBusVoltage();
			}

			if (NeedToDetectRectifierModel) {
				TryToUpdateRectifierModel();
			}
			// The discharge ratio setting is disabled for time-based battery tests.
			ElementNameGroupSubgroup.SetDisabledIfNotNull(EcBatteryTestDischargeRatio, DcSysModel.MyConfigTestBat.TestType == BatteryTestType.Time);

			// While positive, the counter drops by one per refresh whenever the timeout value is
			// above zero.
			if (_counterApplicationOk>0)
				if (_applicationCounterTimeout.Value > 0) {
					if (_counterApplicationOk > 0)
						_counterApplicationOk--;
				}

			// On MCU300Vdc, the check repeats each refresh until it sets _internalIsOk.
			if(McuModel == PellaNors.MCU300Vdc && _internalIsOk == false) {
				ComputeCalnoraInternalOk();
			}

		}

		/// <summary>
		/// Sends only when the configured voltage lies within its min and max. The payload is four
		/// bytes: the voltage in hundredths as a UInt16, in BitConverter byte order, then the low
		/// byte of the first and last rectifier node id. Example: 54.50 V becomes 5450, which is
		/// 0x154A.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SendTPdoBusVoltage() {
			if (DcSysModel.MyConfigVbus.Float25 >= DcSysModel.MyConfigVbusMin.Float25 && DcSysModel.MyConfigVbus.Float25 <= DcSysModel.MyConfigVbusMax.Float25) {
				byte[] voltageBytes = BitConverter.GetBytes(Convert.ToUInt16(DcSysModel.MyConfigVbus.Float25 * 100));
				byte[] bytes = new byte[] { voltageBytes[0], voltageBytes[1],
					BitConverter.GetBytes(MyDcSystem.FirstRectNodeId)[0], BitConverter.GetBytes(MyDcSystem.LastRectNodeId)[0] };

				CompasGlobals.CanMgr.CanOpenMgrBus0.AddToPrioritySendMessageQueue((uint)PdoIndex.PdoTxMcuLimAckForRect1Cob,
					(int)PdoMap.SetRectifierBusVoltageMapAddr, bytes);
			}
		}

		/// <summary>
		/// Has two phases. Until a timestamp exists, it scans the master's periodically refreshed
		/// entries, skipping the listed index/subindex values and ranges. Any entry without an
		/// abort code that is invalid or unwritten ends the pass. Unsaved configuration also ends
		/// it. When everything passes, the current tick is stored. Later calls only wait for more
		/// than 20000 ticks before setting _internalIsOk.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ComputeCalnoraInternalOk() {
			if (_internalIsOkTimeStamp != 0) {
				if (TimeMgr.CachedTickCount - _internalIsOkTimeStamp > 20000) // 20 seconds
				{
					CompasGlobals.Debug.DebugStrings.AddString("Internal is OK");
					_internalIsOk = true;
				}
				return;
			}

			foreach (OdEnt ent in MyNodeMcuMaster.EntriesGlobalDico.Values) {
				if (ent.RefreshTimeMs == 0) {
					continue;
				}
				if (ent.IndexSubIndex == 0x20000A) {
					continue;
				}
				if (ent.IndexSubIndex == 0x200111) {
					continue;
				}
				if(ent.IndexSubIndex>=0x200401 && ent.IndexSubIndex<=0x200406) {
					continue;
				}
				if(ent.IndexSubIndex >= (uint)0x202401 && ent.IndexSubIndex <= (uint)0x202406)
				{
					continue;
				}

				// Entries that carry an SDO abort code do not block the result.
				if (ent.SdoAbortErrorCode == (uint)AbortCode.None && (!ent.Valid || !ent.WriteSuccess)) {
					CompasGlobals.Debug.DebugStrings.AddString("Internal Not OK :" + ent.IndexSubIndex.ToString("X6") + "\t (valid:" + ent.Valid
						+ ", WriteSucess:" + ent.WriteSuccess + ")");
					return;
				}
			}
			if (_allConfigIsSavedInMcu == false) {
				CompasGlobals.Debug.DebugStrings.AddString("Internal Not OK (Config not completely sync)");
				return;
			}
			CompasGlobals.Debug.DebugStrings.AddString("Internal is OK, Alarm is on for 20 more seconds (security margin)");
			_internalIsOkTimeStamp = TimeMgr.CachedTickCount;
		}

		#endregion

		/// <summary>
		/// For time-based tests a FailedTimeout counts as Success. Every other state passes through
		/// unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private BatteryTestState GetBatTestResultWithFailedFiltered(BatteryTestState bat) {
			if (DcSysModel.MyConfigTestBat.TestType == BatteryTestType.Time) {
				if (bat == BatteryTestState.FailedTimeout) {
					return BatteryTestState.Success;
				}
			}
			return bat;
		}

		/// <summary>
		/// For NiMh batteries, capacity and integration come from the MCU, with ampere-seconds
		/// divided by 3600 to give Ah. Autonomy is (remaining% × C/100 − (1 − DoD/100) × C) /
		/// load^Peukert, in hours, times 60. The load is floored at 1 A. Example: C 100 Ah, 80%,
		/// DoD 80, 10 A, Peukert 1 gives 60 Ah / 10 A = 360 minutes. A negative result becomes 0.
		/// Other battery types use a lazily created analyser whose discharged ampere-minutes are
		/// divided by 60 to give Ah.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateCurrentIntegrationInfo(DateTime startTime) {
			if (DcSysModel.MyBatteryType == DcSystemModel.BatteryType.NiMh) {
				BatteryRemainingCapacity = MyNodeMcuMaster.CoBatteryChargeCapacity.Value;

				ActualBatteryCurrentIntegrationAh = MyNodeMcuMaster.CoActualBatteryCurrentIntegrationAs.Value / 3600.0F;

				float currentLoad = MyDcOutput.CurrentLoad;
				if (currentLoad < 1) {
					currentLoad = 1.0f;
				}
				double autonomie = (BatteryRemainingCapacity * GetTotalBatteryCapacity() / 100 -
					(1 - (DcSysModel.MyConfigBattery.MaxDepthOfDischarge / 100))*GetTotalBatteryCapacity())
						/Math.Pow(currentLoad, DcSysModel.MyConfigBattery.PeukertNumber);

				if (autonomie < 0) {
					CalculatedMinutesAutonomy = 0;
				} else {
					CalculatedMinutesAutonomy = ((float)autonomie * 60.0F); //in minutes
				}
			} else {
				if (TempEBatCurAnalyser == null) {
					TempEBatCurAnalyser = new ElementBatteryCurrentAnalyser(EdBatteryCurrent.TheElementDataRecord);
				}
				float currentTotalOfShunts = EdBatteryCurrent.TheElementDataRecord.GetMinuteEquivalentOfLastSecondsSincLastShift();

				TempEBatCurAnalyser.Refresh(startTime, GetTotalBatteryCapacity(), DcSysModel.MyConfigBattery.PeukertNumber,
					  DcSysModel.MyConfigBattery.MaxDepthOfDischarge, currentTotalOfShunts);
				CompasGlobals.Debug.DebugStringsBattery.AddString(TempEBatCurAnalyser.GetSummary());
				float DischargedAminute = TempEBatCurAnalyser.DischargedAminutes;

				ActualBatteryCurrentIntegrationAh = (float)(DischargedAminute / 60); // In Ah
				BatteryRemainingCapacity = TempEBatCurAnalyser.RemainingCapacity;
				CalculatedMinutesAutonomy = TempEBatCurAnalyser.GetAutonomyInMinutesAt(MyDcOutput.CurrentLoad);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ManageRectifiersIfNoMcu() {
		}

		/// <summary>
		/// Each phase voltage comes first from its configured expression when that expression is
		/// non-empty. An evaluation failure is swallowed and falls through to the rectifiers.
		/// Otherwise the first rectifier found with that PhaseNumber supplies its AC input voltage.
		/// Phase numbers outside 1 to 3 are ignored.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateAcPhaseInfo() {
			bool phase1Initialized = false;
			bool phase2Initialized = false;
			bool phase3Initialized = false;

			if (_evalAcPhase1Voltage.Expression != "") {
				try {
					Phase1Voltage.Value = _evalAcPhase1Voltage.GetFloatFromEval();
					phase1Initialized = true;
				}
				catch {
				}
			}
			if (_evalAcPhase2Voltage.Expression != "") {
				try {
					Phase2Voltage.Value = _evalAcPhase2Voltage.GetFloatFromEval();
					phase2Initialized = true;
				} catch {}
			}
			if (_evalAcPhase3Voltage.Expression != "") {
				try {
					Phase3Voltage.Value = _evalAcPhase3Voltage.GetFloatFromEval();
					phase3Initialized = true;
				} catch {}
			}

			foreach (Rectifier rect in DicoOfRectifiers.Values) {
				ProxyRectifierCar pr = rect.Proxy as ProxyRectifierCar;
				if (pr == null) {
					throw new Exception("Proxy Car is Null");
				}
				switch (pr.PhaseNumber) {
					case 1:
						if (!phase1Initialized) {
							Phase1Voltage.Value = pr.AcInputVoltage.Value;
							phase1Initialized = true;
						}
						break;
					case 2:
						if (!phase2Initialized) {
							Phase2Voltage.Value = pr.AcInputVoltage.Value;
							phase2Initialized = true;
						}
						break;
					case 3:
						if (!phase3Initialized) {
							Phase3Voltage.Value = pr.AcInputVoltage.Value;
							phase3Initialized = true;
						}
						break;
				}
			}

			// A phase with no source at all reads -1.
			if (!phase1Initialized) {
				Phase1Voltage.Value = -1;
			}
			if (!phase2Initialized) {
				Phase2Voltage.Value = -1;
			}
			if (!phase3Initialized) {
				Phase3Voltage.Value = -1;
			}
		}
    }
}
