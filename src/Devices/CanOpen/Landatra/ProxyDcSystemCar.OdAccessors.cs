/*
 * Maps numbered accessors onto the DC system's live readings and configuration, as one part of the
 * ProxyDcSystemCar partial class. Most entries are a same-named overload pair. The uint getter
 * reads a value, mostly from DcSysModel, and turns it into a raw number through a converter's
 * SetDelegate. The void setter turns a raw number back through the matching GetDelegate, formats
 * it as text with StringMgr.TheCultureInfo and hands it to an element's Set. Setters never write
 * DcSysModel themselves, and relay and alarm state is read through helper methods and folded into
 * plain integers.
 */
using System;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Elements;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Strings;
using System.Runtime.CompilerServices;

using static ZalmeMex.Features.CanOpen.OdEntries.SomeDelegates;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
	public partial class ProxyDcSystemCar : ProxyDcSystem
	{
		/// <summary>
		/// Scales the current of rectifier 5 by ten and casts it to uint, so anything below a tenth
		/// is dropped: 12.34 becomes 123.4 and then 123.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint ODGetRectifierOutputCurrent_5()
		{
			return (uint)(this.TryGetRectifierCurrent(5) * 10.0f); // 1A -> 10
		}

		/// <summary>
		/// Same conversion for rectifier 6; the index passed to TryGetRectifierCurrent is the only
		/// difference from the accessor above.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint ODGetRectifierOutputCurrent_6()
		{
			return (uint)(this.TryGetRectifierCurrent(6) * 10.0f); // 1A -> 10
		}

		/// <summary>
		/// Returns RelayVector unchanged, with no converter, unlike the single-relay accessors
		/// further down.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint ODGetRelayVector()
		{
			return this.RelayVector;
		}

		/// <summary>
		/// Reads the Float25 setting of MyConfigVbus and lets
		/// FloatDivideBy100FromUint16.SetDelegate produce the raw number. The setter overload below
		/// uses the same converter's GetDelegate, so a value that is read and written back goes
		/// through one matching pair.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD25DcBusVoltageAt25()
		{
			return FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigVbus.Float25);
		}
		/// <summary>
		/// Converts the raw value back with GetDelegate and stores it as text in EcDcBusVotageAt25.
		/// Formatting with StringMgr.TheCultureInfo instead of the thread's current culture keeps
		/// the number format of the text independent of thread settings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD25DcBusVoltageAt25(uint val)
		{
			EcDcBusVotageAt25.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
		}

		/// <summary>
		/// Entries 26 to 29 repeat the pattern of entry 25 for the ExtraLow, Low, High and
		/// ExtraHigh bus thresholds, each with its own element. Changing the converter on one side
		/// of a pair without the other would break the round trip.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD26DcBusVoltageExtraLow()
		{
			return FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigVbus.ExtraLow);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD26DcBusVoltageExtraLow(uint val)
		{
			EcDcBusVoltageExtraLow.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD27DcBusVoltageLow()
		{
			return FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigVbus.Low);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD27DcBusVoltageLow(uint val)
		{
			EcDcBusVoltageLow.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD28DcBusVoltageHigh()
		{
			return FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigVbus.High);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD28DcBusVoltageHigh(uint val)
		{
			EcDcBusVoltageHigh.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD29DcBusVoltageExtraHigh()
		{
			return FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigVbus.ExtraHigh);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD29DcBusVoltageExtraHigh(uint val)
		{
			EcDcBusVoltageExtraHigh.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
		}

		/// <summary>
		/// The disconnect voltage uses the same converter as the bus thresholds, but its setter
		/// writes to the private _ecLvdDisconnectVoltage field rather than to an Ec property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD31LvdDisconnectVoltage()
		{
			return FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigVbus.LvdDisconnectVoltage);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD31LvdDisconnectVoltage(uint val)
		{
			_ecLvdDisconnectVoltage.Set(FloatDivideBy100FromUint16.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
		}

		/// <summary>
		/// The delay goes through OdUIntDelegateNothing, so it is the only LVD entry that does not
		/// share the voltage converter; its setter below uses the same converter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD32LvdDisconnectDelay()
		{
			return OdUIntDelegateNothing.SetDelegate(DcSysModel.MyConfigVbus.LvdDisconnectDelaySeconds);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD32LvdDisconnectDelay(uint val)
		{
			_ecLvdDisconnectDelay.Set(OdUIntDelegateNothing.GetDelegate(val).ToString(StringMgr.TheCultureInfo));
		}

		/// <summary>
		/// The slope is the only entry here that uses OdIntDelegateIntFromSint16. Both of its
		/// overloads must stay on that converter rather than the unsigned ones used for the
		/// voltages.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD34TemperatureCompensationSlope()
		{
			return OdIntDelegateIntFromSint16.SetDelegate(DcSysModel.MyConfigTempCompensation.Slope);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD34TemperatureCompensationSlope(uint val)
		{
			EcTemperatureCompensationSlope.Set((OdIntDelegateIntFromSint16.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		/// <summary>
		/// Entries 35 to 38 and 40 all read MyConfigBattery and use FloatFromSint16DivBy10 on both
		/// sides, including the temperature limits.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD35BatteryChargeCurrentLimit()
		{
			return FloatFromSint16DivBy10.SetDelegate(DcSysModel.MyConfigBattery.ChLim1);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD35BatteryChargeCurrentLimit(uint val)
		{
			EcBatteryChargeCurrentLimit.Set((FloatFromSint16DivBy10.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD36BatteryStringCapacity()
		{
			return FloatFromSint16DivBy10.SetDelegate(DcSysModel.MyConfigBattery.Capacity);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD36BatteryStringCapacity(uint val)
		{
			EcBatteryStringCapacity.Set((FloatFromSint16DivBy10.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD37BatteryTemperatureLow()
		{
			return FloatFromSint16DivBy10.SetDelegate(DcSysModel.MyConfigBattery.TempLow);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD37BatteryTemperatureLow(uint val)
		{
			EcBatteryTemperatureLow.Set((FloatFromSint16DivBy10.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD38BatteryTemperatureHigh()
		{
			return FloatFromSint16DivBy10.SetDelegate(DcSysModel.MyConfigBattery.TempHigh);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD38BatteryTemperatureHigh(uint val)
		{
			EcBatteryTemperatureHigh.Set((FloatFromSint16DivBy10.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		/// <summary>
		/// Entry 40 shares that converter, but its setter targets the private _ecShuntRatingAt60Mv
		/// field.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD40ShuntRatingAt60Mv()
		{
			return FloatFromSint16DivBy10.SetDelegate(DcSysModel.MyConfigBattery.ShuntRatingAt60Mv);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD40ShuntRatingAt60Mv(uint val)
		{
			_ecShuntRatingAt60Mv.Set((FloatFromSint16DivBy10.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		/// <summary>
		/// Encodes EnableAutoEqualize directly, 1 for true and 0 for false, with no converter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD41BoostAutomatic()
		{
			return (uint)(DcSysModel.MyConfigBoost.EnableAutoEqualize ? 1 : 0);
		}

		/// <summary>
		/// Accepts only the two values the getter can produce: 1 stores "True" and 0 stores
		/// "False". Any other raw value leaves _ecBoostAutomatic untouched and raises no error.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD41BoostAutomatic(uint val)
		{
			if (val == 1)
				_ecBoostAutomatic.Set("True");
			else if (val == 0)
				_ecBoostAutomatic.Set("False");
		}

		/// <summary>
		/// The boost voltages, entries 42 and 50, use the same converter as the bus voltages, while
		/// the termination current, entry 51, switches to FloatDivideBy10FromUint16. Each getter
		/// and setter pair keeps a single converter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD42BoostActivationLowVoltage()
		{
			return FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigBoost.ArmingLowVoltage);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD42BoostActivationLowVoltage(uint val)
		{
			_ecBoostActivationLowVoltage.Set((FloatDivideBy100FromUint16.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD50BoostTerminationVoltage()
		{
			return FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigBoost.EqualizeVoltage);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD50BoostTerminationVoltage(uint val)
		{
			_ecBoostTerminationVoltage.Set((FloatDivideBy100FromUint16.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD51BoostTerminationCurrent()
		{
			return FloatDivideBy10FromUint16.SetDelegate(DcSysModel.MyConfigBoost.TerminationCurrentThreshold);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD51BoostTerminationCurrent(uint val)
		{
			_ecBoostTerminationCurrent.Set((FloatDivideBy10FromUint16.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD52BoostTerminationTime()
		{
			return OdUIntDelegateNothing.SetDelegate(DcSysModel.MyConfigBoost.TerminationTime);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD52BoostTerminationTime(uint val)
		{
			_ecBoostTerminationTime.Set((OdUIntDelegateNothing.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		/// <summary>
		/// Entries 53 to 58 read MyConfigTestBat. The interval and timeout use
		/// OdUIntDelegateNothing, the ratio and end voltage use FloatDivideBy100FromUint16, and the
		/// two currents use FloatDivideBy10FromUint16.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD53BatteryTestInterval()
		{
			return OdUIntDelegateNothing.SetDelegate(DcSysModel.MyConfigTestBat.DaysPeriod);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD53BatteryTestInterval(uint val)
		{
			EcBatteryTestInterval.Set((OdUIntDelegateNothing.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD54BatteryTestDischargeRatio()
		{
			return FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigTestBat.DischargeRatioCapacity);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD54BatteryTestDischargeRatio(uint val)
		{
			EcBatteryTestDischargeRatio.Set((FloatDivideBy100FromUint16.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD55BatteryTestEndVoltage()
		{
			return FloatDivideBy100FromUint16.SetDelegate(DcSysModel.MyConfigTestBat.EndVoltage);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD55BatteryTestEndVoltage(uint val)
		{
			EcBatteryTestEndVoltage.Set((FloatDivideBy100FromUint16.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD56BatteryTestDischargeCurrent()
		{
			return FloatDivideBy10FromUint16.SetDelegate(DcSysModel.MyConfigTestBat.DischargeCurrent);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD56BatteryTestDischargeCurrent(uint val)
		{
			EcBatteryTestDischargeCurrent.Set((FloatDivideBy10FromUint16.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD57BatteryTestMinimalDischargeCurrent()
		{
			return FloatDivideBy10FromUint16.SetDelegate(DcSysModel.MyConfigTestBat.DischargeCurrentMin);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD57BatteryTestMinimalDischargeCurrent(uint val)
		{
			EcBatteryTestMinimalDischargeCurrent.Set((FloatDivideBy10FromUint16.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD58BatteryTestTimeOut()
		{
			return OdUIntDelegateNothing.SetDelegate(DcSysModel.MyConfigTestBat.TimeOutInMinutes);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD58BatteryTestTimeOut(uint val)
		{
			EcBatteryTestTimeOut.Set((OdUIntDelegateNothing.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		/// <summary>
		/// Unlike the other configuration getters, this one reads the ConfMinimalNumberOfRectifiers
		/// member instead of a DcSysModel section.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD59MinimalNumberOfPresentRectifiers()
		{
			return OdUIntDelegateNothing.SetDelegate(ConfMinimalNumberOfRectifiers);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD59MinimalNumberOfPresentRectifiers(uint val)
		{
			EcMinimalNumberOfPresentRectifiers.Set((OdUIntDelegateNothing.GetDelegate(val)).ToString(StringMgr.TheCultureInfo));
		}

		/// <summary>
		/// Packs the active alarms into one 32-bit mask in which alarm id n sets bit n - 1.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD90AlarmVector()
		{
			// The mask is accumulated as int, so id 32 sets the sign bit; the final cast to uint,
			// in the default unchecked context, turns that into the top bit, 0x80000000.
			int v = 0;

			// Any exception while walking TableAlarm is swallowed, and the bits gathered up to
			// that point are returned. A failure therefore yields a partial or zero mask rather
			// than an error.
			try
			{
				for (int i = 0; i < this.TableAlarm.Count; i++)
				{
					ElementAlarm al = this.TableAlarm[i];

					// An alarm must be on and have a severity other than Info, so informational
					// alarms never appear in the mask.
					if (al.IsOn && al.SeverityType != SeverityType.Info)
					{
						uint id = al.Id;
						// Ids above 32 have no bit in a 32-bit mask and are skipped.
						if (id <= 32)
						{
							// Example: active alarms with ids 1 and 3 add 1 << 0 = 1 and 1 << 2 =
							// 4, giving 5.
							v += 1 << ((int)id - 1);
						}
					}
				}
			}
			catch (Exception)
			{
			}

			// An empty table, or one with no qualifying alarm, gives 0.
			return (uint)v;
		}

		/// <summary>
		/// The relay entries run from OD91 to OD114, and the relay index is always the entry number
		/// minus 90, so OD91 is relay 1 and OD114 is relay 24.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD91Relay_1() { return this.TryGetRelay(1); }
		/// <summary>
		/// Setters use the same index mapping and pass the raw value, cast to int, as the second
		/// argument to TrySetRelay.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD91Relay_1(uint val) { TrySetRelay(1, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD92Relay_2() { return this.TryGetRelay(2); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD92Relay_2(uint val) { this.TrySetRelay(2, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD93Relay_3() { return this.TryGetRelay(3); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD93Relay_3(uint val) { this.TrySetRelay(3, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD94Relay_4() { return this.TryGetRelay(4); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD94Relay_4(uint val) { this.TrySetRelay(4, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD95Relay_5() { return this.TryGetRelay(5); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD95Relay_5(uint val) { this.TrySetRelay(5, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD96Relay_6() { return this.TryGetRelay(6); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD96Relay_6(uint val) { this.TrySetRelay(6, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD97Relay_7() { return this.TryGetRelay(7); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD97Relay_7(uint val) { this.TrySetRelay(7, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD98Relay_8() { return this.TryGetRelay(8); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD98Relay_8(uint val) { this.TrySetRelay(8, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD99Relay_9() { return this.TryGetRelay(9); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD99Relay_9(uint val) { this.TrySetRelay(9, (int)val); }

		/// <summary>
		/// From here on the relay index has two digits, but the offset of 90 still holds: OD100 is
		/// relay 10.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD100Relay_10() { return this.TryGetRelay(10); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD100Relay_10(uint val) { this.TrySetRelay(10, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD101Relay_11() { return this.TryGetRelay(11); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD101Relay_11(uint val) { this.TrySetRelay(11, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD102Relay_12() { return this.TryGetRelay(12); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD102Relay_12(uint val) { this.TrySetRelay(12, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD103Relay_13() { return this.TryGetRelay(13); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD103Relay_13(uint val) { this.TrySetRelay(13, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD104Relay_14() { return this.TryGetRelay(14); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD104Relay_14(uint val) { this.TrySetRelay(14, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD105Relay_15() { return this.TryGetRelay(15); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD105Relay_15(uint val) { this.TrySetRelay(15, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD106Relay_16() { return this.TryGetRelay(16); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD106Relay_16(uint val) { this.TrySetRelay(16, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD107Relay_17() { return this.TryGetRelay(17); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD107Relay_17(uint val) { this.TrySetRelay(17, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD108Relay_18() { return this.TryGetRelay(18); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD108Relay_18(uint val) { this.TrySetRelay(18, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD109Relay_19() { return this.TryGetRelay(19); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD109Relay_19(uint val) { this.TrySetRelay(19, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD110Relay_20() { return this.TryGetRelay(20); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD110Relay_20(uint val) { this.TrySetRelay(20, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD111Relay_21() { return this.TryGetRelay(21); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD111Relay_21(uint val) { this.TrySetRelay(21, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD112Relay_22() { return this.TryGetRelay(22); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD112Relay_22(uint val) { this.TrySetRelay(22, (int)val); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD113Relay_23() { return this.TryGetRelay(23); }

		[MethodImpl(MethodImplOptions.NoInlining)]
		void OD113Relay_23(uint val) { this.TrySetRelay(23, (int)val); }

		/// <summary>
		/// The last relay entry, relay 24, is read through TryGetRelay like the others.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		uint OD114Relay_24() { return this.TryGetRelay(24); }
	}
}
