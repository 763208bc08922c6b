/*
 * Aggregates the Cordex rectifiers and MCU readings of a DC system into its output, battery and
 * count fields. It also drives voltage, battery-current and load-share regulation by sending
 * broadcast frames on CAN channel 0. RefreshSlow calls UpdateAndCalculateDcSystemVariables, which
 * fills TheOutput, TheBattery and the _numberRect* counters. RegulateVoltageAndTryLoadShare and
 * RegulateBatteryCurrent read those same fields, so they act on whatever the last refresh stored.
 * The file also registers the system's controls, maps new rectifier nodes to equipment ids and
 * records the end of a battery test.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using ZalmeMex.Can;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using LicInfo = ZalmeMex.Elements.SomeEnum.LicOptions;
using ZalmeMex.TimeLib;

using ZalmeMex.Features.Strings;
using ZalmeMex.Features.CanBus;

#endregion

namespace ZalmeMex.EquipmentProxy
{
	using CStr = ZalmeMex.Strings.CStr;

	/// <summary>
	/// Cordex DcSystem
	/// </summary>
	public partial class ProxyDcSystemCordex : ProxyDcSystemWithDcMode
	{
        /// <summary>
        /// Every broadcast in this class passes this mask together with CANChannels[0], so all
        /// traffic goes to the first CAN channel.
        /// </summary>
        public CANChannelMask GetCanBusId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return CANChannelMask.CANChannel0; }
        }

		#region Methods

		/// <summary>
		/// Clears the locate rectifiers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ClearLocateRectifiers()
		{
			var d = new byte[8];	// register 201 of rectifier with nodeID 63 to 1 -> disable LED blinking for all rectifiers
			d[0] = 0x3F;
			d[1] = 1;

            // One broadcast frame reaches every rectifier on the bus, so no per-rectifier loop is
            // needed to stop the blinking.
            CompasMonitoringGlobals.CANChannels[0].RpdoSendBroadcast(d, GetCanBusId);
		}

		/// <summary>
		/// Locates the specified rectifier identifier.
		/// </summary>
		/// <param name="rectifierId"> The rectifier identifier. </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void Locate(uint rectifierId)
		{
			// An id with no rectifier is ignored silently, so a stale id from a client does
			// nothing.
			if (!DicoOfRectifiers.ContainsKey(rectifierId)) return;
			DicoOfRectifiers[rectifierId].ProxyRectifierCordex.Locate();
		}

		/// <summary>
		/// Inits the table control.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void InitTableControl()
		{
			// Controls 1 to 4 drive DC mode changes and share the DCMode group; the last three
			// also need the Battery license option.
			EcoBackToFloat = new ElementControl(BindedEqu, 1, CStr.DcSyst.BackToFloat, CStr.DcSyst.DCMode, null, CommandFloat, "The dc system must go back in floating mode.", false, null) { AccessibleFromModbus = true };
			EcoStartBattTest = new ElementControl(BindedEqu, 2, CStr.DcSyst.StartBatteryTest, CStr.DcSyst.DCMode, null, CommandStartBatteryTest, "The dc system must start a battery test. Il will be canceled if the system is not in float mode or if the number of minutes Since Last Ac Fail End is less than the configured minimum time without mains failure", false, null, LicInfo.Battery) { AccessibleFromModbus = true };
			EcoForceBattTest = new ElementControl(BindedEqu, 3, CStr.DcSyst.ForceBatteryTest, CStr.DcSyst.DCMode, null, CommandForceBatteryTest, "The dc system must force a battery test.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };
			EcoStartBoostMode = new ElementControl(BindedEqu, 4, CStr.DcSyst.StartEqualizeMode, CStr.DcSyst.DCMode, null, CommandEqualize, "The dc system must go in equalize mode.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };
			// Id 21 is registered the same way but not kept in a field, because nothing else in
			// this class refers to it.
			new ElementControl(BindedEqu, 21, CStr.Rect.LocateRectifierClear, CStr.Gen.Locate, null, CommandClearLocate, "", false, null) { AccessibleFromModbus = true };
			EcoLocatePhase = new ElementControl(BindedEqu, 22, CStr.Rect.LocateRectifierOnPhase, CStr.Gen.Locate, null, CommandLocatePhase,
				"", true, GetDefaultPhase) { MyEcType = SomeEnum.ECType.Custom };
			// Builds the argument choices for the locate-on-phase control each time they are
			// requested, so a rectifier that appears or disappears changes the list at once.
			EcoLocatePhase.MyGetArrayOfAvailableArguments =
				 () =>
				 {
					 var list = new List<uint>();
					 // Only present rectifiers are listed. Phases outside 0 to 2 and duplicates
					 // are dropped, so the list only holds the phase values 0,
					 // 1 and 2.
					 foreach (var proxyRectifierCordex in DicoOfRectifiers.Values.Where(a => a.Present).Select(rect => rect.ProxyRectifierCordex))
					 {
						 var ph = proxyRectifierCordex.GetPhaseNumber();
						 if ((ph >= 0) && (ph < 3) && !list.Contains(ph))
							 list.Add(ph);
					 }
					 return list.ConvertAll(p => p.ToString()).ToArray();
				 };
			// Modbus access is turned off for this control only, because it takes a phase argument
			// while the others take none.
			EcoLocatePhase.AccessibleFromModbus = false;
			_ecoResetLastBatTestState = new ElementControl(BindedEqu, 41, CStr.DcSyst.ResetLastBatteryTestState, CStr.DcSyst.Battery, null, CommandResetBatteryTestState,
				"Reset the state of the last battery test. If an alarm 'Battery Last Test Failed' is set, the alarm will be cleared.", false, null, LicInfo.Battery) { AccessibleFromModbus = true };

			// The standard equipment controls are added after the system-specific ones.
			MyDcSystem.AddStandardEquipmentControl();
		}

		/// <summary>
		/// Regulates the battery current.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RegulateBatteryCurrent()
		{
			// Regulation only runs with a valid battery current and at least one battery;
			// otherwise the accumulated offset stays as it is.
			if (BatteryCurrentIsValid && MyDcSystem.DicoOfBattery.Count > 0) /* Battery Voltage */
			{
				// AccumulatedOffsetCcc is the running total of offsets already sent, as a
				// percentage added to 100. The new offset is clamped so that 100 plus the total
				// never drops below _rectifierMaxOfMinCurrentRatio, and the total never rises
				// above 0.
				var cccOffset = GetNewCurentLimitationOffset();
                DebugMsg("new cccOffsets \t" + cccOffset);

                // A zero offset skips the whole step, so nothing is broadcast.
                if (Math.Abs(cccOffset) > 0)
                {
                    if (cccOffset < 0)
                    {
                        // Decrease only while above the floor. With a total of -20 the level is
                        // 80, and 80 is above a floor of 50, so decreasing is allowed.
                        if (Math.Abs(100 + AccumulatedOffsetCcc) > _rectifierMaxOfMinCurrentRatio)
                        {
                            // Continuing the example, an offset of -40 would give 40, which is
                            // below 50. The else branch trims it to -100 + 20 + 50 = -30, so the
                            // total becomes -50 and the level lands exactly on the floor of 50.
                            if (100 + AccumulatedOffsetCcc + cccOffset >= _rectifierMaxOfMinCurrentRatio)
                            {
                                AccumulatedOffsetCcc += cccOffset;
                                DebugMsg("System has to be lowered\tcccoffset\t" + cccOffset + "\taccoff\t" + AccumulatedOffsetCcc);
                            }
                            else
                            {
                                DebugMsg("system power was already too low");
                                DebugMsg("cccOffset = -100 - " + AccumulatedOffsetCcc + " + " + _rectifierMaxOfMinCurrentRatio);
                                cccOffset = -100 - AccumulatedOffsetCcc + _rectifierMaxOfMinCurrentRatio;
                                DebugMsg("maximum offset reached\taccoffset\t" + AccumulatedOffsetCcc + "\tcccoffset\t" + cccOffset + "\nSetting offset to cccoffset");
                                AccumulatedOffsetCcc += cccOffset;
                            }
                        }
                        else
                        {
                            DebugMsg("Cannot decrease power : Math.abs(100 + " + AccumulatedOffsetCcc + ") > " + _rectifierMaxOfMinCurrentRatio);
                        }
                    }
                    else if (cccOffset > 0)
                    {
                        // An increase that would take the total above 0 means the rectifiers are
                        // already at full level. The offset is cleared by broadcast and reset to
                        // 0, so nothing more is adjusted this cycle. For example, a total of -10
                        // plus an offset of 15 gives 5, so a reset follows.
                        if (AccumulatedOffsetCcc + cccOffset > 0)
                        {
                            ClearCccVoltageOffsetBroadcast();
                            AccumulatedOffsetCcc = 0;
                            cccOffset = 0;
                            DebugMsg("Not enough power to provide to the battery");
                        }
                        else
                        {
                            AccumulatedOffsetCcc += cccOffset;
                        }
                    }

                    DebugMsg("IBAT \t" + TheBattery.Current.ToString("F2") + "\tcccOFFSET\t" + cccOffset.ToString("F2") + "\tAccumOffset\t" + AccumulatedOffsetCcc.ToString("F2"));

                    // After the clamp or reset the offset may be 0, and then no adjustment frame
                    // is sent.
                    if (cccOffset != 0)
                    {
                        AdjustcccVoltageBroadcast(cccOffset);
                    }
                }
			}
			else
			{
				DebugMsg("Battery count is zero or current is not valid ");
			}
		}

		/// <summary>
		/// Regulates the voltage.
		/// </summary>
		/// <param name="setPoint"> The set point. </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void RegulateVoltageAndTryLoadShare(float setPoint)
		{
			float target = setPoint;

			// Returning here also avoids dividing by _numberRectActive further down.
			if (_numberRectActive == 0) return; // nothing to do let's go

			// Offset from 25 degrees, scaled by Slope/1000. At 35 degrees with a slope of -3 it
			// gives 10 * -0.003 = -0.03, before the clamp to the configured positive and negative
			// limits.
			float tempOffset = (TheBattery.Temperature - 25) * ((float)SysModel.MyConfigTempCompensation.Slope / 1000f);

			if (tempOffset > SysModel.MyConfigTempCompensation.MaxPositiveTempCompensation)
				tempOffset = SysModel.MyConfigTempCompensation.MaxPositiveTempCompensation;

			if (tempOffset < SysModel.MyConfigTempCompensation.MaxNegativeTempCompensation)
				tempOffset = SysModel.MyConfigTempCompensation.MaxNegativeTempCompensation;

			//  MyDCMode is checked instead of TheBattery.Mode. The reason is that we don't want the temp compensation to switch on and off continously when the battery mode is not known.

			if (!Ea20BatteryTemperatureSensorFailure.IsOn && MyDcSystem.DicoOfBattery.Count > 0)
			{
				if (MyDCMode == SomeEnum.DCMode.Float && SysModel.MyConfigTempCompensation.EnableInFloatMode)
				{
					target += tempOffset;
				}
				else if (MyDCMode == SomeEnum.DCMode.Equalize && SysModel.MyConfigTempCompensation.EnableInEqualizeMode)
				{
					target += tempOffset;
				}
			}


			// diff uses TheOutput.Voltage as stored by the last refresh.
			float diff = target - TheOutput.Voltage;
			var d = new byte[8];
			string msg = "";
			// Fraction of active rectifiers in current or power limit. With 9 of 10 limited the
			// rate is 0.9, which blocks voltage correction because limited rectifiers cannot
			// follow it.
			float rate = (float)(_numberRectInPowerLimitation + _numberRectInCurrentLimitation) / (float)_numberRectActive;

			bool loadshareBroadcastRequestsOnGoing = true;
			// Deadband of 0.12: smaller errors are not corrected.
			if (Math.Abs(diff) > 0.12 && rate < 0.9)
			{
				counterRegulVbus++;
				d = new byte[8];
				d[0] = 1;
				// Byte 1 holds the step in hundredths as a signed value. A diff of 1 or more
				// saturates to +100 or -100; smaller values are rounded, so -0.37 gives -37, which
				// is stored as the two's-complement byte 219.
				if (Math.Abs(diff) >= 1)
				{
					d[1] = (byte)(Math.Sign(diff) * 100);
				}
				else
				{
					d[1] = (byte)(sbyte)Math.Round(diff * 100, 0);
				}
				// The command is only broadcast on every second call that needs a correction, so
				// the rectifiers have one cycle to respond before the next step.
				if (counterRegulVbus % 2 == 0)
				{
                    CompasMonitoringGlobals.CANChannels[0].RpdoSendBroadcast(d, GetCanBusId);
					msg = "VOLTAGE_REF - Target: " + target.ToString("F2") + " - Error:" + diff.ToString("F2") + " - Broadcast " + ((sbyte)d[1]).ToString(CompasStaticVars.TheCultureInfo);
					DebugMsg(msg);
				}
				// A voltage correction is pending this cycle, so the load-share ratio broadcast
				// further down is held back even if a round completes.
				loadshareBroadcastRequestsOnGoing = false;
			}
			else if (rate >= 0.9)
			{
				msg = "Cannot regulate voltage - percent in limitation >=0.9: " + _numberRectInPowerLimitation + "+" + _numberRectInCurrentLimitation + "/" + _numberRectActive;
				DebugMsg(msg);
			}

			//Load Share
			if (_loadShareState == LoadShareState.Done)
			{
				// In Done, the idle state, each timeout starts a new round. All captured ratios are invalidated
				// and a refresh is requested, so only fresh answers count as valid.
				if (_waitTickLoadShare.TimeIsUp)
				{
					// Command 0x40 asks the rectifiers to capture their output current ratio. Each
					// cached ratio is cleared and marked invalid first, so the completeness check
					// below only accepts answers that arrive after this request.
					d = new byte[8];
					d[0] = 0x40;
                    CompasMonitoringGlobals.CANChannels[0].RpdoSendBroadcast(d, GetCanBusId);
					foreach (var rectifier in DicoOfRectifiers.Values)
					{
						rectifier.ProxyRectifierCordex.MyCANRectifier.OdCapturedCurrentOutputRatio.Valid = false;
						rectifier.ProxyRectifierCordex.MyCANRectifier.OdCapturedCurrentOutputRatio.CoEntValue = 0;
						rectifier.ProxyRectifierCordex.MyCANRectifier.OdCapturedCurrentOutputRatio.AskRefresh();
					}
					// A round that collects no complete answer set within 20 seconds is abandoned
					// by the timeout branch below.
					_waitTickLoadShare = new WaitForTicks(TimeSpan.FromSeconds(20));
					msg = "REQUESTING CURRENT UPDATE STARTED";
					DebugMsg(msg);
					_loadShareState = LoadShareState.RequestingCurrentUpdate;
				}
			}
			else if (_loadShareState == LoadShareState.RequestingCurrentUpdate)
			{
				if (_waitTickLoadShare.TimeIsUp)
				{
					// After a timeout the next round is requested 20 seconds later.
					_loadShareState = LoadShareState.Done;
					_waitTickLoadShare = new WaitForTicks(TimeSpan.FromSeconds(20));
					msg = "REQUESTING CURRENT UPDATE TIMEOUT";
					DebugMsg(msg);
				}
				else
				{
					// min starts at 100 and max at 0, because ratios above 100 are skipped, so any
					// accepted value updates both.
					bool complete = true;
					float sum = 0;
					float max = 0;
					float min = 100f;
					int nb = 0;

					foreach (var rectifier in DicoOfRectifiers.Values)
					{
						// A rectifier with lost comms does not hold the round open; it falls into
						// the else branch and is only counted if it is active with a ratio of 100
						// or less.
						if (!rectifier.ProxyRectifierCordex.MyCANRectifier.OdCapturedCurrentOutputRatio.Valid && !rectifier.ProxyRectifierCordex.RectCommsLost)
						{
							complete = false;
						}
						else
						{
							float val = rectifier.ProxyRectifierCordex.MyCANRectifier.OdCapturedCurrentOutputRatio.Value;
							if (rectifier.ProxyRectifierCordex.MyCANRectifier.OdCapturedCurrentOutputRatio.Value <= 100 && rectifier.ProxyRectifierCordex.IsActive)
							{
								sum += val;
								if (val > max) max = val;
								if (val < min) min = val;

								nb++;

								DebugMsg("current ratio: " + rectifier.ProxyRectifierCordex.MyCANRectifier.OdCapturedCurrentOutputRatio.Value);
							}
						}
					}
					// A complete round returns to Done with a 10-second wait, which is shorter
					// than the 20 seconds used after a timeout.
					if (complete)
					{
						_loadShareState = LoadShareState.Done;
						_waitTickLoadShare = new WaitForTicks(TimeSpan.FromSeconds(10));
						// Rebalancing is sent only when the spread is at least 5 points. For
						// example, ratios 40, 50 and 60 give a spread of 20 and an average of 50.
						if (loadshareBroadcastRequestsOnGoing && nb > 0 && Math.Abs(max - min) >= 5f)
						{
							float avg = sum / nb;
							d = new byte[8];
							d[0] = 3;
							// Command 3 carries the average ratio truncated to a whole byte, so
							// 50.7 is sent as 50.
							d[1] = (byte)avg;
                            CompasMonitoringGlobals.CANChannels[0].RpdoSendBroadcast(d, GetCanBusId);
							msg = "REQUESTING CURRENT UPDATE FINISHED - SENT NEW RATIO : " + d[1].ToString(CompasStaticVars.TheCultureInfo) + " - SUM IS " + sum.ToString("F2");
							DebugMsg(msg);
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private uint GetEquipmentId()
		{
			// Returns the lowest id from 1 upward that is not a key of DicoOfRectifiers. With keys
			// {1, 2, 4} it returns 3.
			var retVal = (uint) 1;
			while (DicoOfRectifiers.ContainsKey(retVal)) retVal++;
			return retVal;
		}

		/// <summary>
		/// Adds the node rectifier if matches default rules.
		/// </summary>
		/// <param name="node"> The node. </param>
		/// <returns> Result of action </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool AddNodeRectifierIfMatchesDefaultRules(NodeRectifierCordex node)
		{
			// Both node-id bounds are inclusive. A node outside the range is rejected with false
			// and creates nothing.
			if (node.MyNodeIdMulti >= MyDcSystem.FirstRectNodeId && node.MyNodeIdMulti <= MyDcSystem.LastRectNodeId)
			{
				// Each matching node is given a fresh id, so a second node never reuses an
				// existing rectifier slot from DicoOfRectifiers.
				var equ = GetEquipmentId();
				if (MyDcSystem.DicoOfRectifiers.ContainsKey(equ)) // Already created
				{
					MyDcSystem.DicoOfRectifiers[equ].NotifyNewIDevice(node);
				}
				else
				{
					var r = Rectifier.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, MyDcSystem, equ, 0);
					r.NotifyNewIDevice(node);
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes the node rectifier if match.
		/// </summary>
		/// <param name="node"> The node. </param>
		/// <returns> Result of action </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool RemoveNodeRectifierIfMatch(NodeRectifierCar node)
		{
			return false;
		}

		/// <summary>
		/// The cyclic refresh of the equipment tree: the system is present (as the CAR proxy's without an MCU; one
		/// loaded from devices.xml starts absent) and takes its values from its rectifiers.
		/// </summary>
		public override void RefreshSlow()
		{
			// Presence is forced on every refresh, so the system reads as present whatever its
			// rectifiers report.
			MyDcSystem.Present = true;
			UpdateAndCalculateDcSystemVariables();
		}

		/// <summary>
		/// Updates the and calculate dc system variables.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateAndCalculateDcSystemVariables()
		{
			uint nbPresent = 0;
			uint nbActive = 0;
			uint numberRectACFail = 0;
			uint numberRectDCFail = 0;
			uint numberRectRemoteOff = 0;
			uint numberRectOvt = 0;
			uint numberRectComFail = 0;
			uint numberRectMinorAlarm = 0;
			uint numberRectFanFail = 0;
			uint numberRectInCurrentLimitation = 0;
			uint numberRectInPowerLimitation = 0;
			float vOut = 0;
			float iOut = 0;
			float iPhase0 = 0;
			float iPhase1 = 0;
			float iPhase2 = 0;
			float iPhase3 = 0;
			float pOut = 0;
			float vOutMax = 0;
			float pOutMax = 0;
			float vOutMaxNominal = 0;
			float pOutMaxNominal = 0;
			float vOutMaxNominalOnlyActive = 0;
			uint vOutCount = 0;
			uint acMainsCount = 0;
			float avgAcMainsVoltage = 0;
		    // minCurrentRatio starts at 100 and only ever falls, to the smallest
		    // RectifierMinCurrentRatio among active rectifiers. It becomes the floor used by
		    // RegulateBatteryCurrent.
		    var minCurrentRatio = 100;
		    var maxNominalCurrentRatio = 0.0f;
		    var minNominalCurrentRatio = float.MaxValue;
            var moduleDelay = 0u;
			// Absent rectifiers are skipped entirely. A present rectifier with lost comms is
			// counted as present and as a comm failure, but adds to no sum or alarm count.
			foreach (var rectifier in DicoOfRectifiers.Values)
			{
				if (!rectifier.Present) continue;
				var phase = rectifier.ProxyRectifierCordex.GetPhaseNumber();

			    // Start delays are staggered in dictionary order: the first present rectifier gets
			    // 0, the second one CordexModuleStartDelay, the third twice that, and so on.
			    rectifier.ProxyRectifierCordex.moduleDelay = moduleDelay;
			    moduleDelay += SysModel.CordexModuleStartDelay; // UInt16 MS to delay between rectifiers

				nbPresent++;
				if (rectifier.ProxyRectifierCordex.RectCommsLost)
				{
					numberRectComFail++;
				}
				else
				{
					// Only active rectifiers add to output current, phase currents and the
					// capacity totals. Alarm and voltage figures below include every reachable
					// rectifier.
					if (rectifier.ProxyRectifierCordex.IsActive)
					{
						nbActive++;
                        minCurrentRatio = (minCurrentRatio < rectifier.ProxyRectifierCordex.RectifierMinCurrentRatio)
                            ? minCurrentRatio
                            : rectifier.ProxyRectifierCordex.RectifierMinCurrentRatio;
                        // max nominal output current configured in unit config rectifier section
                        vOutMaxNominalOnlyActive += rectifier.ProxyRectifierCordex.OutputCurrentMaxNominal;
                        // The output current of the mdoule is the hardware current of the module
                        if (rectifier.ProxyRectifierCordex.OutputCurrentMax > maxNominalCurrentRatio)
                        {
                            maxNominalCurrentRatio = rectifier.ProxyRectifierCordex.OutputCurrentMaxNominal;
                        }
                        if (rectifier.ProxyRectifierCordex.OutputCurrentMax < minNominalCurrentRatio)
                        {
                            minNominalCurrentRatio = rectifier.ProxyRectifierCordex.OutputCurrentMaxNominal;
                        }
						vOutMax += rectifier.ProxyRectifierCordex.OutputCurrentMax;
                        pOutMax += rectifier.ProxyRectifierCordex.OutputPowerMax;
						iOut += rectifier.ProxyRectifierCordex.OutputCurrent;
                        
						// Phases 0 to 3 each have a current total. A rectifier reporting any other
						// phase still adds to iOut but to no phase.
						if (phase == 0) iPhase0 += rectifier.ProxyRectifierCordex.OutputCurrent;
						else if (phase == 1) iPhase1 += rectifier.ProxyRectifierCordex.OutputCurrent;
						else if (phase == 2) iPhase2 += rectifier.ProxyRectifierCordex.OutputCurrent;
						else if (phase == 3) iPhase3 += rectifier.ProxyRectifierCordex.OutputCurrent;

						vOutMaxNominal += rectifier.ProxyRectifierCordex.OutputCurrentMaxNominal; // same here: hardware number of active modules on nominal capacity
						pOutMaxNominal += rectifier.ProxyRectifierCordex.OutputPowerMaxNominal; // max nominal output power configured in unit config rectifier section
					}

					if (rectifier.ProxyRectifierCordex.EaACFail.IsOn) numberRectACFail++;
					if (rectifier.ProxyRectifierCordex.EaRectifierFail.IsOn) numberRectDCFail++;
					// A module that is off only counts as remote-off when it is not also in
					// rectifier failure, so a failed unit is not reported twice.
					if (rectifier.ProxyRectifierCordex.CordexStatusMode == ProxyRectifierCordex.CordexStatusModes.OdStatusModuleOff && !rectifier.ProxyRectifierCordex.RectifierFail) numberRectRemoteOff++;
					if (rectifier.ProxyRectifierCordex.CordexStatusMode == ProxyRectifierCordex.CordexStatusModes.OdStatusThermalShutdown) numberRectOvt++;
					if (rectifier.ProxyRectifierCordex.StatusCurrentLimitEnabled) numberRectInCurrentLimitation++;
					if (rectifier.ProxyRectifierCordex.StatusPowerLimitEnabled) numberRectInPowerLimitation++;
					if (rectifier.ProxyRectifierCordex.RectifierMinor) numberRectMinorAlarm++;
					if (rectifier.ProxyRectifierCordex.AnyFanFail) numberRectFanFail++;

					// The average output voltage covers every reachable rectifier, active or not.
					vOut += rectifier.ProxyRectifierCordex.OutputVoltage;
					vOutCount++;

					// Rectifiers with a mains or meter failure are left out of the AC average, so
					// a dead input does not pull it toward zero.
					if (!rectifier.ProxyRectifierCordex.ACMainsFail && !rectifier.ProxyRectifierCordex.ACMeterFail)
					{
						avgAcMainsVoltage += rectifier.ProxyRectifierCordex.ACInputVoltage;
						acMainsCount++;
					}
				}
			}

            // Minimum output ratio
		    _rectifierMaxOfMinCurrentRatio = minCurrentRatio;

			TheOutput.PowerMax = pOutMax;
			TheOutput.PowerMaxNominal = pOutMaxNominal;

			TheOutput.CurrentMax = vOutMax;
			TheOutput.CurrentMaxNominal = vOutMaxNominal;
			TheOutput.CurrentMaxNominalOnlyActive = vOutMaxNominalOnlyActive;

			TheOutput.Current = iOut; //sum(rectifiers)
			TheOutput.CurrentPhase0 = iPhase0;
			TheOutput.CurrentPhase1 = iPhase1;
			TheOutput.CurrentPhase2 = iPhase2;
			TheOutput.CurrentPhase3 = iPhase3;

			// These powers use TheOutput.Voltage as stored before this call, because the bus
			// voltage is only read further down in this method.
			TheOutput.Power = TheOutput.Voltage * TheOutput.Current;
			TheOutput.PowerPhase0 = TheOutput.Voltage * TheOutput.CurrentPhase0;
			TheOutput.PowerPhase1 = TheOutput.Voltage * TheOutput.CurrentPhase1;
			TheOutput.PowerPhase2 = TheOutput.Voltage * TheOutput.CurrentPhase2;
			TheOutput.PowerPhase3 = TheOutput.Voltage * TheOutput.CurrentPhase3;

			TheBattery.Power = TheOutput.Voltage * TheBattery.Current;
			{
				// Load current is output minus battery current, clamped at 0. For example, 50 A
				// out with 60 A into the battery gives -10, which is stored as 0.
				var iLoad = TheOutput.Current - TheBattery.Current; // may not be valid if discharging
				if (iLoad < 0) iLoad = 0;
				TheOutput.CurrentLoad = iLoad;
				TheOutput.PowerLoad = TheOutput.Voltage * TheOutput.CurrentLoad;
			}

			// With no active capacity, PowerMax is 0 and the load is reported as 100 percent
			// instead of dividing by zero.
			if (TheOutput.PowerMax != 0)
			{
				_dcSystemLoad = 100 * TheOutput.Power / TheOutput.PowerMax;
				_dcSystemLoadNominal = 100 * TheOutput.Power / (TheOutput.PowerMaxNominal);
			}
			else
			{
				_dcSystemLoad = 100;
				_dcSystemLoadNominal = 100;
			}

			// The previous present and active counts are kept before being overwritten, so a
			// change between two refreshes can be detected.
			_numberRectPresentPrevious = _numberRectPresent;
			_numberRectActivePrevious = _numberRectActive;
			_numberRectPresent = nbPresent;
			_numberRectActive = nbActive;
			_numberRectACFail = numberRectACFail;
			_numberRectDCFail = numberRectDCFail;
			_numberRectRemoteOff = numberRectRemoteOff;
			_numberRectOvt = numberRectOvt;
			_numberRectComFail = numberRectComFail;
			_numberRectMinorAlarm = numberRectMinorAlarm;
			_numberRectFanFail = numberRectFanFail;
			_numberRectInCurrentLimitation = numberRectInCurrentLimitation;
			_numberRectInPowerLimitation = numberRectInPowerLimitation;
		    RectNominalCurrentMin = minNominalCurrentRatio;
		    RectNominalCurrentMax = maxNominalCurrentRatio;
			// When no rectifier is reachable, both averages keep their last values instead of
			// being reset.
			if (vOutCount > 0) _averageOutputVoltage = vOut / vOutCount;
			if (acMainsCount > 0) _averageACMainsVoltage = avgAcMainsVoltage / acMainsCount;

			foreach (var idx in MyDcSystem.DicoOfBattery.Keys)
			{
				// This maps battery index to MCU, two strings an MCU: 1 and 2 map to 0, 3 and 4
				// map to 1. An even index reads shunt 2 and an odd index reads shunt 1. Batteries
				// with no matching MCU keep their previous current.
				uint idxMcu = (idx - 1) / 2;
				if (MyUccNodesMcus.ContainsKey(idxMcu))
				{
					MyDcSystem.DicoOfBattery[idx].ProxyBs.Current = ((idx % 2) == 0) ? MyUccNodesMcus[idxMcu].OdShunt2.Value : MyUccNodesMcus[idxMcu].OdShunt1.Value;
				}
			}
			{
				//Bus Voltage

				if (String.IsNullOrEmpty(_evalBusVoltage.Expression) && MyUccNodesMcus.Count > 0)
				{
					// Without an expression, the bus voltage comes from voltage channel 0 of MCU
					// key 0. It is valid only if that value was updated within the last 2000 ms.
					TheOutput.Voltage = MyUccNodesMcus[0].OdVoltageX[0].Value;
					if ((MyUccNodesMcus[0].OdVoltageX[0].TimeSinceLastUpdateMs < 2000))
						BusVoltageIsValid = true;
					else
						BusVoltageIsValid = false;
				}
				else
				{
					// A NaN result or any exception from the expression sets the voltage to 0 and
					// marks it invalid.
					try
					{
						var tmp = _evalBusVoltage.GetFloatFromEval();
						if (!float.IsNaN(tmp))
						{
							TheOutput.Voltage = tmp;
							BusVoltageIsValid = true;
						}
						else
						{
							TheOutput.Voltage = 0;
							BusVoltageIsValid = false;
						}
					}
					catch
					{
						TheOutput.Voltage = 0;
						BusVoltageIsValid = false;
					}
				}

				//BatteryCurrent

				var batCurrent = MyDcSystem.DicoOfBattery.Keys.Sum(idx => MyDcSystem.DicoOfBattery[idx].ProxyBs.Current);

				// The battery current is the sum over all batteries, and with no batteries it is
				// 0. It is always flagged valid, which lets RegulateBatteryCurrent act on it.
				TheBattery.Current = batCurrent;
				BatteryCurrentIsValid = true; // Not available for CORDEX

				//Temperature
				
				if (String.IsNullOrEmpty(_evalBatTemperature.Expression) && MyUccNodesMcus.Count > 0)
				{
					TheBattery.Temperature = MyUccNodesMcus[0].OdTemp1.Value;
					BatteryTemperatureIsValid = true;
				}
				else
				{
					try
					{
						var tmp = _evalBatTemperature.GetFloatFromEval();
						if (!float.IsNaN(tmp))
						{
							TheBattery.Temperature = tmp;
							BatteryTemperatureIsValid = true;
						}
						else
						{
							TheBattery.Temperature = 0;
							BatteryTemperatureIsValid = false;
						}
					}
					catch
					{
						TheBattery.Temperature = 0;
						BatteryTemperatureIsValid = false;
					}
				}

				{
					// Each phase voltage comes from the first present rectifier found on phase 1,
					// 2 or 3.
					bool p1 = false, p2 = false, p3 = false;

					foreach (var rectifier in DicoOfRectifiers.Values.Where(rectifier => rectifier.Present))
					{
						switch (rectifier.ProxyRectifierCordex.GetPhaseNumber())
						{
							case 1:
								// In a switch, continue moves to the next rectifier, so later
								// rectifiers on an already-filled phase are ignored.
								if (p1) continue;
								_phase1Voltage = rectifier.ProxyRectifierCordex.ACInputVoltage;
								p1 = true;
								break;

							case 2:
								{
									if (p2) continue;
									_phase2Voltage = rectifier.ProxyRectifierCordex.ACInputVoltage;
									p2 = true;
									break;
								}

							case 3:
								{
									if (p3) continue;
									_phase3Voltage = rectifier.ProxyRectifierCordex.ACInputVoltage;
									p3 = true;
									break;
								}
						}
					}
					// -1 marks a phase with no present rectifier.
					if (!p1) _phase1Voltage = -1;
					if (!p2) _phase2Voltage = -1;
					if (!p3) _phase3Voltage = -1;

					// Tick counts are in milliseconds, so dividing by 60000 gives minutes. For
					// example, 90000 ms gives 1.5 minutes.
					_minutesSinceLastAcFailBegin = (CompasStaticVars.CachedTickCount - _tickstampLastMainsFailStart) / (1000.0f * 60);
					_minutesSinceLastAcFailEnd = (CompasStaticVars.CachedTickCount - _tickstampLastMainsFailEnd) / (1000.0f * 60);
				}
			}
		}

		/// <summary>
		/// Times the since last mode change in seconds.
		/// </summary>
		/// <returns> The result of the action </returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public float TimeSinceLastModeChangeInSeconds()
		{
			// The same millisecond tick base is used, so 4500 ms gives 4.5 seconds.
			var deltaMilliseconds = CompasStaticVars.CachedTickCount - _tickstampLastModeChange;
			return deltaMilliseconds / 1000f;
		}

		/// <summary>
		/// Updates the current integration information.
		/// </summary>
		/// <param name="startTime"> The start time. </param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void UpdateCurrentIntegrationInfo(DateTime startTime)
		{
			// The analyser is created once on first use, bound to the battery current record, and
			// reused on every later call.
			if (_tempEBatCurAnalyser == null)
				_tempEBatCurAnalyser = new
					ElementBatteryCurrentAnalyser(_edBatteryCurrent.TheElementDataRecord, 10f);

			var c = _edBatteryCurrent.TheElementDataRecord.GetMinuteEquivalentOfLastSecondsSincLastShift();

			_tempEBatCurAnalyser.Refresh(startTime, GetTotalBatteryCapacity(), SysModel.MyConfigBattery.PeukertNumber, SysModel.MyConfigBattery.MaxDepthOfDischarge, c);

			CompasMonitoringGlobals.Debug.DebugStringsBattery.AddString(_tempEBatCurAnalyser.GetSummary());

			_actualBatteryCurrentIntegrationAMinutes = _tempEBatCurAnalyser.DischargedAminutes;
			// Integration is kept in ampere-minutes and divided by 60 for ampere-hours, so 120
			// A·min gives 2 Ah.
			_actualBatteryCurrentIntegrationAh = _actualBatteryCurrentIntegrationAMinutes / 60;

			_batteryRemainingCapacity = _tempEBatCurAnalyser.RemainingCapacity;

			// Autonomy is estimated at the current load from the last refresh.
			_calculatedMinutesAutonomy = _tempEBatCurAnalyser.GetAutonomyInMinutesAt(TheOutput.CurrentLoad);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void ExitBatteryTestMode(SomeEnum.BatteryTestState btstate, bool decideToChangeOfMode)
		{
			// Calls outside a battery test do nothing, so repeated exit requests are harmless.
			if (MyDCMode != SomeEnum.DCMode.BatteryTest)
				return;

			_myBatteryTestState = btstate;

			if (decideToChangeOfMode)
				ChangeDcMode(SomeEnum.DCMode.Float);

			try // to record
			{
				var ex = new ElementBatteryDischargingRecord(_edBatteryCurrent.TheElementDataRecord, _edBusVoltage.TheElementDataRecord,
					_edTempBat.TheElementDataRecord, _timeLastBatTestStart);

				// The last-test values move into the previous slots before the final voltage is
				// overwritten. The order matters: reversing it would lose the earlier test's
				// voltage.
				_previousBatTestDischargedCapacity = _lastBatTestDischargedCapacity;
				_previousBatTestDischargedCapacityAh = _lastBatTestDischargedCapacityAh;
				_previousBatTestFinalVoltage = _lastBatTestFinalVoltage;
				_lastBatTestFinalVoltage = TheOutput.Voltage;

				ex.SaveAsCSV(MyDcSystem.Id);
			}
			catch (Exception ee)
			{
				// A failure while building or saving the record is only logged. The mode change
				// and test state above are already applied.
				CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ee);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ResetWaitTimeoutBatteryIntegration()
		{
			// Each call restarts the 30-second window from now.
			_waitTimeoutBatteryIntegration = new WaitForTicks(TimeSpan.FromSeconds(30));
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool RectifierWithIdMustBeRemoteOff(uint rectID)
		{
			// Which list applies depends on _smartRectOn: the automatic off list when it is on,
			// the forced off list when it is off.
			return _smartRectOn ? ListAutomaticRectifierOffId.Contains(rectID) : ListForcedRectifierOffId.Contains(rectID);
		}
		#endregion
	}
}
