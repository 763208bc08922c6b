/*
 * Refreshes a proxied DC power system once per slow cycle. RefreshSlow first checks that the
 * master MCU is reachable when MCU mode is on, then runs a fixed sequence of steps. Rectifier
 * counts and averages come either from MCU object-dictionary counters (master plus slaves) or from
 * each rectifier's car proxy. Measurements fill the DC output and battery values, which
 * UpdateSumOfCurPow then turns into powers and load. Later steps handle battery test state, LVD
 * commands, per-rack remote-off bitmasks and a shunt current-limit voltage offset, so the order of
 * calls in RefreshSlow carries data from one step to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalmeMex.Abstractions;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentBase;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Devices;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Models;
using ZalmeMex.Products;


namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    public partial class ProxyDcSystemRectCar : ProxyDcSystemRect
    {
        #region ~ Private Methods

        /// <summary>
        /// Tallies rectifiers by state into main-branch and rescue-branch counters, averages their
        /// input voltages and publishes the results. Each present rectifier lands in exactly one of
        /// remoteOff, dcFail, acFail or active, checked in that priority order. Ovt is counted
        /// separately, so a rectifier can be in both ovt and one of the other four.
        /// </summary>
        private void UpdateRectifierNumbers()
        {
            uint present = 0;
            uint absent = 0;
            uint active = 0;
            uint acFail = 0;
            uint dcFail = 0;
            uint remoteOff = 0;
            uint ovt = 0;
            // rescue
            uint rescue_present = 0;
            uint rescue_active = 0;
            uint rescue_acFail = 0;
            uint rescue_dcFail = 0;
            uint rescue_remoteOff = 0;
            uint rescue_ovt = 0;

            // MCU branch: counts come from the MCU counters, and the rescue counters are never
            // incremented here, so they publish as zero.
            if (_proxyOptions.ModeWithMcu && _proxyOptions.McuHasAnalogRectifierInfo)
            {
                // NumberRectMaxByRack keeps its previous value when the MCU entry is not valid. It
                // is also used below and in ManageRemoteOff to map rectifier ids to racks.
                if (MyNodeMcuMaster.CoNumberRectMax.Valid)
                {
                    NumberRectMaxByRack = MyNodeMcuMaster.CoNumberRectMax.Value;
                }
                // Master counters are read without a Valid check and seed the totals to which each
                // slave adds.
                present = MyNodeMcuMaster.CoNumberRectPresent.Value;
                absent = MyNodeMcuMaster.CoNumberRectAbsent.Value;
                active = MyNodeMcuMaster.CoNumberRectActive.Value;
                acFail = MyNodeMcuMaster.CoNumberRectAcFail.Value;
                dcFail = MyNodeMcuMaster.CoNumberRectDcFail.Value;
                remoteOff = MyNodeMcuMaster.CoNumberRectRemoteOff.Value;
                ovt = MyNodeMcuMaster.CoNumberRectOvt.Value;
                foreach (NodeMcu slave in MyNodesMcuSlave)
                {
                    // Null slave slots are skipped, so a missing slave adds nothing to any total.
                    if (slave != null)
                    {
                        present += slave.CoNumberRectPresent.Value;
                        absent += slave.CoNumberRectAbsent.Value;
                        active += slave.CoNumberRectActive.Value;
                        acFail += slave.CoNumberRectAcFail.Value;
                        dcFail += slave.CoNumberRectDcFail.Value;
                        remoteOff += slave.CoNumberRectRemoteOff.Value;
                        ovt += slave.CoNumberRectOvt.Value;
                    }
                }

                // On Mcu3048M6, rectifiers with keys above racks-with-MCU times per-rack maximum
                // are counted from their proxies and added to the MCU totals. Example: 2 racks of
                // 6 means only keys 13 and up are added here. Absent is not incremented for these.
                if (McuModel == CompatibleProducts.Mcu3048M6)
                {
                    foreach (uint keyInt in DicoOfRectifiers.Keys)
                    {
                        if ((keyInt > _numberOfRackWithMcu * NumberRectMaxByRack) && DicoOfRectifiers[keyInt].Present)
                        {
                            present += 1;
                            ProxyRectifierCar proxyCarInner = DicoOfRectifiers[keyInt].Proxy as ProxyRectifierCar;
                            if (proxyCarInner == null)
                            {
                                // The exception escapes UpdateRectifierNumbers and RefreshSlow, so
                                // none of the counters below are published for this cycle.
                                throw new Exception("Proxy is null");
                            }
                            if (proxyCarInner.RemoteOff)
                            {
                                remoteOff += 1;
                            }
                            else if (proxyCarInner.DcFail)
                            {
                                dcFail += 1;
                            }
                            else if (proxyCarInner.AcFail)
                            {
                                acFail += 1;
                            }
                            else
                            {
                                active += 1;
                            }
                            if (proxyCarInner.Ovt)
                            {
                                ovt += 1;
                            }
                        }
                    }
                }
            }
            else // no mcu or full slave on rectifier
            {
                // Every dictionary entry is classified from its proxy. The proxy check runs before
                // the Present test, so even an absent entry throws if it lacks a car proxy. Absent
                // stays 0 in this branch.
                foreach (uint keyInt in DicoOfRectifiers.Keys)
                {
                    ProxyRectifierCar proxyCarInner = DicoOfRectifiers[keyInt].Proxy as ProxyRectifierCar;
                    if (proxyCarInner == null)
                    {
                        throw new Exception("Proxy is null");
                    }

                    // IsInRescueBranch sends the rectifier to the rescue counters, which follow
                    // the same priority rules as the main ones.
                    if (!proxyCarInner.IsInRescueBranch)
                    {
                        if (DicoOfRectifiers[keyInt].Present)
                        {
                            present += 1;
                            if (proxyCarInner.RemoteOff)
                            {
                                remoteOff += 1;
                            }
                            else if (proxyCarInner.DcFail)
                            {
                                dcFail += 1;
                            }
                            else if (proxyCarInner.AcFail)
                            {
                                acFail += 1;
                            }
                            else
                            {
                                active += 1;
                            }
                            if (proxyCarInner.Ovt)
                            {
                                ovt += 1;
                            }
                        }
                    }
                    else // rescue
                    {
                        if (DicoOfRectifiers[keyInt].Present)
                        {
                            rescue_present += 1;
                            if (proxyCarInner.RemoteOff)
                            {
                                rescue_remoteOff += 1;
                            }
                            else if (proxyCarInner.DcFail)
                            {
                                rescue_dcFail += 1;
                            }
                            else if (proxyCarInner.AcFail)
                            {
                                rescue_acFail += 1;
                            }
                            else
                            {
                                rescue_active += 1;
                            }
                            if (proxyCarInner.Ovt)
                            {
                                rescue_ovt += 1;
                            }
                        }
                    }
                }
            }

            // compute average values
            float sumInputVoltage = 0.0f;
            // The averaging loop runs in both modes. Unlike the loops above, it skips null proxies
            // instead of throwing. Only proxies with CanIsOk count toward the total, and only
            // present rectifiers without AC fail add their AcInputVoltage to the AC or DC-powered
            // sum, chosen by IsDcPowered.
            float sumInputVoltageDcPowered = 0.0f;
            uint nbrOfRectWithAnalogCom = 0;
            uint nbrOfRectWithAnalogComDcPowered = 0;
            uint nbrOfRectWithAnalogComTotal = 0;
            foreach (uint keyInt in DicoOfRectifiers.Keys)
            {
                ProxyRectifierCar proxyCarInner = DicoOfRectifiers[keyInt].Proxy as ProxyRectifierCar;
                if ((proxyCarInner != null) && proxyCarInner.CanIsOk)
                {
                    nbrOfRectWithAnalogComTotal++;
                    if (DicoOfRectifiers[keyInt].Present && !proxyCarInner.AcFail)
                    {
                        if (!proxyCarInner.IsDcPowered)
                        {
                            nbrOfRectWithAnalogCom++;
                            sumInputVoltage += proxyCarInner.AcInputVoltage.Value;
                        }
                        else
                        {
                            nbrOfRectWithAnalogComDcPowered++;
                            sumInputVoltageDcPowered += proxyCarInner.AcInputVoltage.Value;
                        }
                    }
                }
            }
            // Three outcomes. The AC average is published when any AC-powered rectifier
            // contributes, e.g. 230 and 232 give 231. It is 0 but Valid when rectifiers
            // communicate but none contribute, such as all in AC fail. It is 0 and Unknown when no
            // rectifier communicates.
            if (nbrOfRectWithAnalogCom > 0)
            {
                AverageAcMainsVoltage.EntState = EEntState.Valid;
                AverageAcMainsVoltage.Value = sumInputVoltage / (float) nbrOfRectWithAnalogCom;
            }
            else
            {
                if (nbrOfRectWithAnalogComTotal > 0)
                {
                    AverageAcMainsVoltage.EntState = EEntState.Valid;
                    AverageAcMainsVoltage.Value = 0.0f;
                }
                else
                {
                    AverageAcMainsVoltage.EntState = EEntState.Unknown;
                    AverageAcMainsVoltage.Value = 0.0f;
                }
            }
            // for Surpresseur model, DC mains voltage has no meaning
            if (nbrOfRectWithAnalogComDcPowered > 0)
            {
                // The DC average is published only for these MCU models or this DIP configuration.
                // In the other case the state becomes Unknown but Value keeps its last value.
                if ((McuModel == CompatibleProducts.Mcu0948M4) || (McuModel == CompatibleProducts.Mcu0948M4Ng) ||
                    (McuModelWithDipSwitchConfig == EMcuDipSwitchConfig.MCUx48_1000W))
                {
                    AverageDcMainsVoltage.EntState = EEntState.Valid;
                    AverageDcMainsVoltage.Value = sumInputVoltageDcPowered / (float) nbrOfRectWithAnalogComDcPowered;
                }
                else
                {
                    AverageDcMainsVoltage.EntState = EEntState.Unknown;
                }
            }
            else
            {
                AverageDcMainsVoltage.EntState = EEntState.Unknown;
                AverageDcMainsVoltage.Value = 0.0f;
            }

            // update values
            NumberRectPresentPrevious.Value = NumberRectPresent.Value;
            // The Previous values are copied just before the overwrite, so readers can compare
            // this cycle with the last.
            NumberRectPresent.Value = present;
            NumberRectAbsent.Value = absent;
            NumberRectActivePrevious.Value = NumberRectActive.Value;
            NumberRectActive.Value = active;
            NumberRectAcFail.Value = acFail;
            // The remote-off count is at least the size of the automatic-off list plus the
            // condition-forced list. The long cast selects the Math.Max(long, long) overload for a
            // uint and an int. Example: 1 counted, lists of 2 and 1, gives 3. ManageRemoteOff runs
            // later in RefreshSlow, so these are last cycle's lists.
            NumberRectRemoteOff.Value = (uint) Math.Max((long) remoteOff,
                (ListAutomaticRectifierOffId.Count + ListForcedOffRectifierWithCondition.Count));

            // DC fail is reported net of remote-off and clamped at zero so the uint subtraction
            // cannot wrap. Example: dcFail 5 with remote-off 2 gives 3. Remote-off 6 gives 0.
            if (NumberRectRemoteOff.Value > dcFail)
            {
                NumberRectDcFail.Value = 0;
            }
            else
            {
                NumberRectDcFail.Value = dcFail - NumberRectRemoteOff.Value;
            }
            NumberRectOvt.Value = ovt;
            NumberRectWithDcInput.Value = nbrOfRectWithAnalogComDcPowered;

            // Rescue counters are published as tallied. They stay zero whenever the MCU branch was
            // taken.
            NumberRescueBranchRectPresent.Value = rescue_present;
            NumberRescueBranchRectActive.Value = rescue_active;
            NumberRescueBranchRectInputFail.Value = rescue_acFail;
            NumberRescueBranchRectRemoteOff.Value = rescue_remoteOff;
            NumberRescueBranchRectOvt.Value = rescue_ovt;
            NumberRescueBranchRectDcFail.Value = rescue_dcFail;
        }

        /// <summary>
        /// Sums output current and power limits of every rectifier, present or not, split between
        /// the main and rescue branches. It then derives powers from the bus voltage and battery
        /// current set by UpdateMeasurements, which must run first in the cycle.
        /// </summary>
        private void UpdateSumOfCurPow()
        {
            float sumCurrent = 0;
            float sumPowerMax = 0;
            float sumCurrentMax = 0;
            float sumRescuePowerMax = 0;
            float sumRescueCurrentMax = 0;
            float sumRescueCurrent = 0;

            foreach (var rectifier in DicoOfRectifiers.Values)
            {
                ProxyRectifierCar proxy = rectifier.Proxy as ProxyRectifierCar;
                // A rectifier without a car proxy aborts the sum before any output value is
                // written.
                if (proxy == null)
                {
                    throw new Exception("Proxy Car is Null");
                }
                if (proxy.IsInRescueBranch)
                {
                    sumRescueCurrentMax += proxy.OutputCurrentMax.Value;
                    sumRescuePowerMax += proxy.OutputPowerMax.Value;
                    sumRescueCurrent += proxy.OutputCurrent.Value;
                }
                else
                {
                    sumCurrentMax += proxy.OutputCurrentMax.Value;
                    sumPowerMax += proxy.OutputPowerMax.Value;
                    sumCurrent += proxy.OutputCurrent.Value;
                }
            }

            MyDcOutput.PowerMax.Value = sumPowerMax;
            MyDcOutput.CurrentMax.Value = sumCurrentMax;
            MyDcOutput.Current.Value = sumCurrent;
            MyDcOutput.RescuePowerMax.Value = sumRescuePowerMax;
            MyDcOutput.RescueCurrentMax.Value = sumRescueCurrentMax;
            MyDcOutput.RescueCurrent.Value = sumRescueCurrent;
            // Power is voltage times current. Load current is rectifier output minus battery
            // current. Example: 50 A output, 10 A battery and 54 V give 40 A load, 2700 W output
            // power and 2160 W load power.
            MyDcOutput.Power.Value = MyDcOutput.Voltage.Value*MyDcOutput.Current.Value;
            MyDcOutput.RescuePower.Value = MyDcOutput.Voltage.Value*MyDcOutput.RescueCurrent.Value;
            MyBattery.Power.Value = MyDcOutput.Voltage.Value*MyBattery.Current.Value;
            MyDcOutput.CurrentLoad.Value = MyDcOutput.Current.Value - MyBattery.Current.Value;
            MyDcOutput.PowerLoad.Value = MyDcOutput.Voltage.Value*MyDcOutput.CurrentLoad.Value;

            // Load percent uses main-branch power only. When the summed max is within 0.1 of zero
            // it reports 100 instead of dividing. Example: 2700 W of 5400 W gives 50.
            if (Math.Abs(MyDcOutput.PowerMax.Value) > 0.1f)
            {
                DcSystemLoad.Value = 100*MyDcOutput.Power.Value/MyDcOutput.PowerMax.Value;
            }
            else
            {
                DcSystemLoad.Value = 100;
            }
        }

        /// <summary>
        /// Fills bus voltage, battery currents, sensing voltages and impedance from the MCU master
        /// and slaves. Without an MCU, only the bus voltage is derived, from the rectifiers
        /// themselves.
        /// </summary>
        private void UpdateMeasurements()
        {
            if (_proxyOptions.ModeWithMcu)
            {
                MyDcOutput.Voltage.Value = MyNodeMcuMaster.CoVbus.Value;
                MyBattery.CurrentString1.Value = MyNodeMcuMaster.CoIBat.Value;
                // On Mcu3048M6, string 2 and string 3 currents come from the first and second
                // slave, and the configured shunt rating is passed to that slave's shunt entry. A
                // string keeps its old value when that slave index does not exist. For other
                // models, strings 2 and 3 are zeroed.
                if (McuModel == CompatibleProducts.Mcu3048M6)
                {
                    if (MyNodesMcuSlave.Count > 0)
                    {
                        if ((MyBattery.NumberOfString > 1) && (MyNodesMcuSlave[0].CoIBat.Valid))
                        {
                            MyBattery.CurrentString2.Value = MyNodesMcuSlave[0].CoIBat.Value;
                            // Set Correct Shunt Rating to current limit value
                            CanOpenNode.CheckAndUpdateIfNecessary(
                                DcSysConfiguration.BatteryCfg.Shunt2RatingAt60Mv.Value, MyNodesMcuSlave[0].CoConfConfShuntCurrentMax1);
                        }
                        else
                        {
                            MyBattery.CurrentString2.Value = 0;
                        }
                    }
                    if (MyNodesMcuSlave.Count > 1)
                    {
                        if ((MyBattery.NumberOfString > 2) && (MyNodesMcuSlave[1].CoIBat.Valid))
                        {
                            MyBattery.CurrentString3.Value = MyNodesMcuSlave[1].CoIBat.Value;
                            CanOpenNode.CheckAndUpdateIfNecessary(
                                DcSysConfiguration.BatteryCfg.Shunt3RatingAt60Mv.Value, MyNodesMcuSlave[1].CoConfConfShuntCurrentMax1);
                        }
                        else
                        {
                            MyBattery.CurrentString3.Value = 0;
                        }
                    }
                }
                else
                {
                    MyBattery.CurrentString2.Value = 0;
                    MyBattery.CurrentString3.Value = 0;
                }
                // In Load topology the battery current is forced to 0, so UpdateSumOfCurPow counts
                // all output current as load.
                if (DcSysTopology.Value != EDcSysTopology.Load)
                {
                    MyBattery.Current.Value = MyBattery.CurrentString1.Value + MyBattery.CurrentString2.Value +
                                              MyBattery.CurrentString3.Value;
                }
                else
                {
                    MyBattery.Current.Value = 0;
                }
                MyBattery.Temperature.Value = MyNodeMcuMaster.CoTempBat.Value;
                // Without a Calnora dictionary, _vSense4 to _vSense6 and the custom battery status
                // keep their previous values.
                if (MyNodeMcuMaster.CalnoraOd != null)
                {
                    _vSense4 = MyNodeMcuMaster.CalnoraOd.OdVsymFiltered.Value;
                    _vSense5 = MyNodeMcuMaster.CalnoraOd.OdV241Filtered.Value;
                    _vSense6 = MyNodeMcuMaster.CalnoraOd.OdCalnoraSymDischargeResistor.Value;
                    MyBattery.BatteryCustomStatus.Value = MyNodeMcuMaster.CalnoraOd.OdBattInfo.Value;
                }
                // The polarity alarm flags come from the custom status refreshed just above. When
                // an alarm is set, -1 is stored in place of the measured voltage.
                if (MyBattery.BatteryCustomStatus.Bat1PolAlarm)
                {
                    _vSense1 = -1;
                }
                else
                {
                    _vSense1 = MyNodeMcuMaster.CoVBat1.Value;
                }
                if (MyBattery.BatteryCustomStatus.Bat2PolAlarm)
                {
                    _vSense2 = -1;
                }
                else
                {
                    _vSense2 = MyNodeMcuMaster.CoVBat2.Value;
                }
                _vSense3 = MyNodeMcuMaster.CoVBat3.Value;
                _temperatureAmbient.Value = MyNodeMcuMaster.CoTempAmb.Value;
                _humidity = MyNodeMcuMaster.CoRelHumidity.Value;

                MyBattery.Impedance.Value = MyNodeMcuMaster.CoBatteryImpedanceValue.Value;
                MyBattery.ImpedanceState.Value = (BatteryImpedanceTestState)MyNodeMcuMaster.CoBatteryImpedanceState.Value;
                // SoH is computed from the ratio of measured to initial impedance, e.g. 6 over 5
                // passes 1.2. An initial impedance of zero yields 0 and avoids dividing by it.
                if (DcSysConfiguration.BatteryCfg.ImpedanceInit.Value != 0)
                {
                    MyBattery.ImpedanceSoH.Value = LinkableSoH.ComputeStateOfHealth(MyBattery.Impedance.Value /
                                                                                    DcSysConfiguration.BatteryCfg.ImpedanceInit.Value);
                }
                else
                {
                    MyBattery.ImpedanceSoH.Value = 0f;
                }
            }
            else
            {
                // compute DC output voltage average of present rectifiers
                float sumVoltageOutput = 0;
                // Without an MCU, bus voltage is the mean output voltage of present rectifiers,
                // e.g. 54.0 and 54.2 give 54.1, or 0 when none are present. Battery values are
                // left untouched in this branch.
                uint nbr = 0;
                foreach (Rectifier rectifier in DicoOfRectifiers.Values)
                {
                    if (rectifier.Present)
                    {
                        ProxyRectifierCar proxyCarInner = rectifier.Proxy as ProxyRectifierCar;
                        if (proxyCarInner == null)
                        {
                            throw new Exception("Proxy Car is Null");
                        }
                        sumVoltageOutput += proxyCarInner.OutputVoltage.Value;
                        nbr++;
                    }
                }
                if (nbr > 0)
                {
                    MyDcOutput.Voltage.Value = (sumVoltageOutput/nbr);
                }
                else
                {
                    MyDcOutput.Voltage.Value = 0;
                }
            }
        }

        /// <summary>
        /// Acts only when the MCU manages the battery. It relies on _alarmVector being read earlier
        /// in RefreshSlow.
        /// </summary>
        private void CheckLvdState()
        {
            if (_proxyOptions.McuManageBattery)
            {
                // Check if ForceOpenLvd is passed
                if (MyBattery.ForceOpenLvd)
                {
                    if ((McuModel == CompatibleProducts.Mcu0948M4)
                        || (McuModel == CompatibleProducts.Mcu0548M4)
                        || (McuModel == CompatibleProducts.Mcu0948M4Ng)
                        || (McuModelWithDipSwitchConfig == EMcuDipSwitchConfig.MCUx48_1000W))
                    {
                        // On the listed models, a forced LVD open is dropped once more than 15000
                        // ticks have passed since TickLastForceOpen while AlarmVector(17,
                        // _alarmVector) is false, and a major information event is raised.
                        if (!AlarmVector(17, _alarmVector) && (TimeMgr.CachedTickCount - MyBattery.TickLastForceOpen) > 15000)
                        {
                            MyBattery.ForceOpenLvd = false;
                            DCsyst.AddEvent(ElementEvent.NewInformation(
                                CStrDcSys.LvdClosedImpossibleToOpenElectronicLvd, CStrGeneric.LowVoltageDisconnect,
                                null, SeverityType.Major));
                        }
                    }
                }

                // The lock command is written only when the combined open request (must or
                // forced), the unlock flag or the PLD command differs from the master's current
                // state.
                if ((MyBattery.MustOpenLvd || MyBattery.ForceOpenLvd) != MyNodeMcuMaster.MustOpenLvd ||
                    MyBattery.MustUnlockLvd != MyNodeMcuMaster.MustUnlockLvd ||
                    MustCommandPld != MyNodeMcuMaster.MustCommandPld)
                {
                    // Write CoNodeScmSpWriteLvdLockCommand
                    MyNodeMcuMaster.WriteLvdLockCommand((MyBattery.MustOpenLvd || MyBattery.ForceOpenLvd),
                        MyBattery.MustUnlockLvd, MustCommandPld);
                }
            }
        }

        /// <summary>
        /// Picks the list of rectifiers to switch off, builds one bitmask per MCU rack and writes
        /// each mask to its MCU. Its lists feed the next cycle's remote-off count in
        /// UpdateRectifierNumbers.
        /// </summary>
        private void ManageRemoteOff()
        {
            // The condition-forced list is the forced list only when forced ids exist and the PLC
            // condition evaluates true. Otherwise it is ListEmpty.
            if (ListForcedRectifierOffId.Count > 0)
            {
                PlcConditionForcedRemoteOff = EvalRemoteOffCondition.GetBoolFromEval();
                if (PlcConditionForcedRemoteOff)
                {
                    ListForcedOffRectifierWithCondition = ListForcedRectifierOffId;
                }
                else
                {
                    ListForcedOffRectifierWithCondition = ListEmpty;
                }
            }
            else
            {
                ListForcedOffRectifierWithCondition = ListEmpty;
            }
            // SmartMonitoring runs after the forced list is chosen and before _smartRectOn is read
            // below.
            SmartMonitoring();

            // There is one int bitmask per rack with an MCU, and each element starts at zero.
            int[] rectifierRemoteOff = new int[_numberOfRackWithMcu];
            int k;
            for (k = 0; k < rectifierRemoteOff.Length; k++)
            {
                rectifierRemoteOff[k] = 0;
            }

            // Smart mode applies the automatic-off list, otherwise the condition-forced list.
            List<uint> listRemoteOffApply =  _smartRectOn ? ListAutomaticRectifierOffId : ListForcedOffRectifierWithCondition;
            foreach (uint curIdRectOffAutom in listRemoteOffApply)
            {
                // With a per-rack size of 0 no rack can be computed, so no bit is set.
                if (DicoOfRectifiers.ContainsKey(curIdRectOffAutom) && NumberRectMaxByRack != 0)
                {
                    // Ids are 1-based. The rack is (id-1)/per-rack and the place is 1 to per-rack,
                    // which sets bit place-1. Example: 6 per rack and id 8 give rack 1, place 2,
                    // adding 2. Ids in racks beyond the array are ignored. Because the bit is
                    // added with +=, an id listed twice adds its value twice.
                    int incIndexMcu = (int) ((curIdRectOffAutom - 1)/NumberRectMaxByRack);
                    int incIndexMcuPlace = (int) (curIdRectOffAutom - NumberRectMaxByRack*incIndexMcu);
                    if (rectifierRemoteOff.Length > incIndexMcu)
                    {
                        rectifierRemoteOff[incIndexMcu] += ((1) << (incIndexMcuPlace - 1));
                    }
                }
            }

            // Masks are written only in MCU mode with analog remote management. Index 0 goes to
            // the master, and index k goes to slave k-1.
            if (_proxyOptions.ModeWithMcu && ManageRemoteWithAnalog)
            {
                // set Master MCU
                CanOpenNode.CheckAndUpdateIfNecessary((uint) rectifierRemoteOff[0],
                    MyNodeMcuMaster.CoRectRemoteOff);
                // set Slave MCU
                for (k = 1; k < rectifierRemoteOff.Length; k++)
                {
                    // This expects MyNodesMcuSlave to hold at least racks minus one entries. Null
                    // slots are skipped.
                    if (MyNodesMcuSlave[k - 1] != null)
                    {
                        CanOpenNode.CheckAndUpdateIfNecessary((uint) rectifierRemoteOff[k],
                            MyNodesMcuSlave[k - 1].CoRectRemoteOff);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the rectifier's proxy as a ProxyRectifierCar, throwing when it is null or of
        /// another type.
        /// </summary>
        public ProxyRectifierCar ProxyCarOf(Rectifier rect)
        {
            ProxyRectifierCar proxyCar = rect.Proxy as ProxyRectifierCar;
            if (proxyCar == null)
            {
                throw new Exception("Proxy Car is null");
            }
            return proxyCar;
        }

        /// <summary>
        /// Runs at most once every 3 seconds on Mcu3048M6 and recreates the timer on each pass. For
        /// strings 2 and 3, it compares current above the charge limit with the shunt rating
        /// divided by 200, e.g. a rating of 500 gives 2.5.
        /// </summary>
        private void CheckCurrentLimitationOnOtherShunts()
        {
            if (_proxyOptions.ModeWithMcu && McuModel == CompatibleProducts.Mcu3048M6)
            {
                if ((_timerRegulationLoopOtherShunts == null) || _timerRegulationLoopOtherShunts.TimeIsUp)
                {
                    _timerRegulationLoopOtherShunts = new WaitForTicks(new TimeSpan(0, 0, 3));

                    float currentSurTension2 = MyBattery.CurrentString2.Value - DcSysConfiguration.BatteryCfg.ChLim2.Value;
                    float currentSurTension3 = MyBattery.CurrentString3.Value - DcSysConfiguration.BatteryCfg.ChLim3.Value;
                    float currentMax2 = DcSysConfiguration.BatteryCfg.Shunt2RatingAt60Mv.Value/200;
                    float currentMax3 = DcSysConfiguration.BatteryCfg.Shunt3RatingAt60Mv.Value/200;

                    // While either string exceeds its margin, the offset drops by 0.04 per pass
                    // and stops once it is no longer above -10.
                    if ((currentSurTension2 > currentMax2) || (currentSurTension3 > currentMax3))
                    {
                        if (_compasVoltageConsigneOffset > -10.0f)
                        {
                            _compasVoltageConsigneOffset -= 0.04f;
                        }
                    }
                    else
                    {
                        // It recovers by 0.03 per pass only when both strings are below their
                        // limits, and it is clamped at 0. Example: -0.02 becomes 0.01, which is
                        // clamped to 0. The offset is written to the master every pass, changed or
                        // not.
                        if ((Math.Abs(_compasVoltageConsigneOffset) > 0.01f) && (currentSurTension2 < 0) &&
                            (currentSurTension3 < 0))
                        {
                            _compasVoltageConsigneOffset += 0.03f;
                            if (_compasVoltageConsigneOffset > 0.0)
                            {
                                _compasVoltageConsigneOffset = 0.0f;
                            }
                        }
                    }
                    MyNodeMcuMaster.CoCompasVoltageSetpointOffset.Value = _compasVoltageConsigneOffset;
                }
            }
        }

        #region ~ Public Methods
        /// <summary>
        /// Runs one slow refresh. In MCU mode, a missing or unavailable master marks the system not
        /// present and skips every other step.
        /// </summary>
        public override void RefreshSlow()
        {
            if (_proxyOptions.ModeWithMcu)
            {
                if (MyNodeMcuMaster == null || !MyNodeMcuMaster.IsAvailable)
                {
                    MyDcSystem.Present = false;
                    return;
                }
            }
            MyDcSystem.Present = true;

            SendHeartBeats();
            UpdateRectifierPresence();
            CheckForDcModeChange();
            // Counts use remote-off lists from the previous ManageRemoteOff, which runs later in
            // this method.
            UpdateRectifierNumbers();

            if (_proxyOptions.ModeWithMcu)
            {
                MyPreviousDcMode.Value = (EDcOperatingMode) MyNodeMcuMaster.CoPreviousDcMode.Value;
                // _alarmVector is captured here for CheckLvdState later in the same cycle.
                _alarmVector = MyNodeMcuMaster.CoAlarmStateVector.Value;

                // Mcu300Vdc computes elapsed minutes locally by dividing ticks by 60000, e.g.
                // 180000 ticks give 3. Other models read the minutes from the MCU.
                if (McuModel == CompatibleProducts.Mcu300Vdc)
                {
                    MinutesSinceLastAcFailBegin = (uint) ((TimeMgr.CachedTickCount - TickstampLastMainsFailStart)/60000);
                    MinutesSinceLastAcFailEnd = (uint) ((TimeMgr.CachedTickCount - TickstampLastMainsFailEnd)/60000);
                }
                else
                {
                    MinutesSinceLastAcFailBegin = MyNodeMcuMaster.CoMinutesSinceLastAcFailBegin.Value;
                    MinutesSinceLastAcFailEnd = MyNodeMcuMaster.CoMinutesSinceLastAcFailEnd.Value;
                }

                // When the timeout expires and the MCU manages the battery, the timer is reset and
                // integration info is refreshed with the fixed start time built here.
                if (WaitTimeoutBatteryIntegration.TimeIsUp && _proxyOptions.McuManageBattery)
                {
                    ResetWaitTimeoutBatteryIntegration();
                    DateTime startTime = new DateTime(1900, 1, 1);
                    UpdateCurrentIntegrationInfo(startTime);
                }

                // After leaving test mode, it waits until the MCU test state is valid and asks for
                // a refresh each cycle until then. The low nibble holds the string 1 result and
                // the high nibble the string 2 result, e.g. 0x23 gives 3 and 2. The event reports
                // resBat1, which stays NeverTested when neither branch matches.
                if (_hasJustExitedBattTestMode)
                {
                    if (MyNodeMcuMaster != null && MyNodeMcuMaster.CoBatteryTestState.Valid)
                    {
                        BatteryTestState resBat1 = BatteryTestState.NeverTested;
                        if (_lastBatTestOptions == BatTestOptions.None || _lastBatTestOptions == BatTestOptions.Bat1)
                        {
                            resBat1 = GetBatTestResultWithFailedFiltered(
                                (BatteryTestState)((MyNodeMcuMaster.CoBatteryTestState.Value & 0x0f)));
                            MyBatteryTestState.Value = resBat1;
                        }
                        else if (_proxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt && _lastBatTestOptions == BatTestOptions.Bat2)
                        {
                            resBat1 = GetBatTestResultWithFailedFiltered(
                                (BatteryTestState)((MyNodeMcuMaster.CoBatteryTestState.Value & 0xf0)>>4));
                            MyBatteryTestState2.Value = resBat1;
                        }

                        IStrPtr extraInfos = StrPtr.NewCheckForParams(ExtraInfos(new List<uint> { 73, 74, 75, 76 }));
                        MyDcSystem.AddEvent(
                            ElementEvent.NewInformation(
                                new StrPtrEventName(CStrDcSys.BatteryTestResult,
                                    SomeEnum.BatteryTestStateToString(resBat1),
                                    extraInfos), CStrGeneric.Battery, CStrGeneric.Test, SeverityType.None));

                        _hasJustExitedBattTestMode = false;
                    }
                    else
                    {
                        if (MyNodeMcuMaster != null) MyNodeMcuMaster.CoBatteryTestState.AskRefresh();
                    }
                }
                else
                {
                    // While in Test mode, the selected string shows OnGoing. Outside it, a
                    // leftover OnGoing becomes FailedCanceledUser, and only one string changes per
                    // cycle, string 1 first.
                    if (MyDcMode.Value == EDcOperatingMode.Test)
                    {
                        if (_lastBatTestOptions == BatTestOptions.None || _lastBatTestOptions == BatTestOptions.Bat1)
                        {
                            MyBatteryTestState.Value = BatteryTestState.OnGoing;
                        }
                        else if (_proxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt && _lastBatTestOptions == BatTestOptions.Bat2)
                        {
                            MyBatteryTestState2.Value = BatteryTestState.OnGoing;
                        }
                    }
                    else
                    {
                        if (MyBatteryTestState.Value == BatteryTestState.OnGoing)
                        {
                            MyBatteryTestState.Value = BatteryTestState.FailedCanceledUser;
                        }
                        else if (MyBatteryTestState2.Value == BatteryTestState.OnGoing)
                        {
                            MyBatteryTestState2.Value = BatteryTestState.FailedCanceledUser;
                        }
                    }
                }
            }

            // UpdateMeasurements must precede UpdateSumOfCurPow, which multiplies by the bus
            // voltage and battery current set here.
            UpdateMeasurements();
            ManageRectifiersIfNoMcu();
            UpdateAcPhaseInfo();
            UpdateSumOfCurPow();
            CheckLvdState();
            UpdateRelaysOnMcuMaster();
            ManageRemoteOff();
            CheckCurrentLimitationOnOtherShunts();
            CheckForCronBatteryTest();
            CheckForCronSoHTest();
            SynchronizeConfigWithMCUMaster();
            ManageLvd(); // put here for rack disconnect synchronisation after alarm test
            SynchronizeMcuSlaveRelays(); // put here to get relays refreshed after band test, put before CanHardSaveIfNecessaryRoutine to get values changed in mcu after band test
            // The bus voltage frame is sent only in full CAN mode without an MCU.
            if (!_proxyOptions.ModeWithMcu && _proxyOptions.ModeFullCan)
            {
                SendTPdoBusVoltage();
            }
            if (_needToDetectRectifierModel)
            {
                TryToUpdateRectifierModel();
            }

            ElementNameGroupSubgroup.SetDisabledIfNotNull(
                EcBatteryTestDischargeRatio, DcSysConfiguration.MyConfigTestBat.TestType.Value ==
                                             ConfigTestBat.BatteryTestType.Time);

            // While the timeout setting is positive, the counter drops by one per slow refresh and
            // stops at zero.
            if (_counterApplicationOk > 0)
            {
                if (_applicationCounterTimeout.Value > 0)
                    _counterApplicationOk--;
            }

            #region Internal Calnora Ok
            // The internal check keeps running each cycle only until it has set _internalIsOk.
            if (McuModel == CompatibleProducts.Mcu300Vdc && !_internalIsOk)
            {
                ComputeCalnoraInternalOk();
            }

            #endregion

            // Each cycle, the Modbus agent's read counter is written to the Calnora dictionary.
            if (_proxyOptions.ModeWithMcu && MyNodeMcuMaster != null && MyNodeMcuMaster.CalnoraOd != null &&
                CompasGlobals.ModbusAgent != null)
            {
                uint modbusCounter = CompasGlobals.ModbusAgent.EntModbusReadCounter.Value;
                MyNodeMcuMaster.CalnoraOd.OdCalnoraModbusSetCounter.Write(modbusCounter);
            }
            UpdateGenericStates(true, true, true, true);
        }

        /// <summary>
        /// Sends a 4-byte frame only when the Float25 setpoint lies within its own Min and Max. The
        /// voltage is scaled by 100, e.g. 54.5 becomes 5450, and its two bytes are in
        /// BitConverter's machine byte order. The frame ends with the low bytes of the first and
        /// last rectifier node ids.
        /// </summary>
        private void SendTPdoBusVoltage()
        {
            if (
                (DcSysConfiguration.Vbus.Float25.Value >= DcSysConfiguration.Vbus.Float25.Min) &&
                (DcSysConfiguration.Vbus.Float25.Value <= DcSysConfiguration.Vbus.Float25.Max))
            {
                byte[] busVoltage = BitConverter.GetBytes(Convert.ToUInt16(DcSysConfiguration.Vbus.Float25.Value*100));
                byte[] frame = new byte[4]
                {
                    busVoltage[0], busVoltage[1],
                    BitConverter.GetBytes(MyDcSystem.FirstRectNodeId)[0],
                    BitConverter.GetBytes(MyDcSystem.LastRectNodeId)[0]
                };
                CompasGlobals.CanMgr.AddToPrioritySendMessageQueue(
                    0, 0x480,
                    4, frame);
            }
        }

        /// <summary>
        /// Works in two phases across calls. First, it scans master entries with a nonzero refresh
        /// time, excluding the listed index ranges and entries with an SDO abort code; any invalid
        /// entry or failed write, or unsaved config, logs and returns. Once all pass, it stores a
        /// timestamp. A later call sets _internalIsOk after more than 20000 more ticks.
        /// </summary>
        private void ComputeCalnoraInternalOk()
        {
            if (_internalIsOkTimeStamp == 0)
            {
                foreach (OdEntBase entry in MyNodeMcuMaster.EntriesGlobalDico.Values)
                {
                    if (entry.RefreshTimeMs != 0 && entry.IndexSubIndex != 0x20000A
                        && entry.IndexSubIndex != 0x200111
                        && !((entry.IndexSubIndex >= 0x200401 && entry.IndexSubIndex <= 0x200406))
                        && !((entry.IndexSubIndex) >= 0x202401 && entry.IndexSubIndex <= 0x202406)
                        && !((entry.IndexSubIndex) >= 0x202401 && entry.IndexSubIndex <= 0x202406)
                        && entry.SdoAbortErrorCode <= 0)
                    {
                        if (!entry.Valid || !entry.WriteSuccess)
                        {
                            CompasGlobals.LogMgr.Logger.Notice("Internal Not OK :" +
                                                               entry.IndexSubIndex.ToString("X6") + "\t (valid:" +
                                                               entry.Valid + ", WriteSucess:" +
                                                               entry.WriteSuccess + ")");
                            return;
                        }
                    }
                }
                if (!_allConfigIsSavedInMcu)
                {
                    CompasGlobals.LogMgr.Logger.Notice("Internal Not OK (Config not completely sync)");
                    return;
                }
                CompasGlobals.LogMgr.Logger.Notice(
                    "Internal is OK, Alarm is on for 20 more seconds (security margin)");
                _internalIsOkTimeStamp = TimeMgr.CachedTickCount;
            }
            else
            {
                if (TimeMgr.CachedTickCount - _internalIsOkTimeStamp > 20000)
                {
                    CompasGlobals.LogMgr.Logger.Notice(
                        "DC System Internal is OK");
                    _internalIsOk = true;
                }
                return;
            }
        }

        /// <summary>
        /// Time-based battery tests report a timeout as success. Other results pass through
        /// unchanged.
        /// </summary>
        private BatteryTestState GetBatTestResultWithFailedFiltered(BatteryTestState bat)
        {
            if (DcSysConfiguration.MyConfigTestBat.TestType.Value == ConfigTestBat.BatteryTestType.Time &&
                 bat == BatteryTestState.FailedTimeout)
            {
                return BatteryTestState.Success;
            }
            return bat;
        }
        
        /// <summary>
        /// NiMh uses the MCU's state of charge and converts its As integration to Ah by dividing by
        /// 3600. Other battery types rely on a current analyser.
        /// </summary>
        public override void UpdateCurrentIntegrationInfo(DateTime startTime)
        {
            if (DcSysConfiguration.MyBatteryType == ConfigBattery.BatteryType.NiMh)
            {
                BatteryStateOfCharge.Value = MyNodeMcuMaster.CoBatteryChargeCapacity.Value;
                ActualBatteryCurrentIntegrationAh = MyNodeMcuMaster.CoActualBatteryCurrentIntegrationAs.Value/3600;

                // compute MinAutonomy

                float dischargeCurrent = MyDcOutput.CurrentLoad.Value;
                // The discharge current is floored at 1 so the Peukert power never uses a base
                // below one.
                if (dischargeCurrent < 1) dischargeCurrent = 1;
                // Autonomy is usable Ah over current^Peukert, converted to minutes. Example: SoC
                // 80, capacity 100 and depth 80 give 80 minus 20, so 60. With 10 A and Peukert 1
                // that is 6, so 360. A negative result is stored as 0.
                double minutesAutonomy = ((BatteryStateOfCharge.Value*GetTotalBatteryCapacity()/100) -
                                          ((1 - DcSysConfiguration.BatteryCfg.MaxDepthOfDischarge.Value/100)*
                                           GetTotalBatteryCapacity()))
                                         /
                                         Math.Pow(dischargeCurrent,
                                             DcSysConfiguration.BatteryCfg.PeukertNumber.Value);

                if (minutesAutonomy < 0)
                {
                    CalculatedMinutesAutonomy.Value = 0;
                }
                else
                {
                    CalculatedMinutesAutonomy.Value = (float) minutesAutonomy*60;
                }
            }
            else
            {
                // The analyser is created once, then refreshed with the start time, and its
                // discharged A-minutes divided by 60 give Ah.
                if (TempEBatCurAnalyser == null)
                    TempEBatCurAnalyser = new ElementBatteryCurrentAnalyser(EdBatteryCurrent.TheElementDataRecord);
                float minuteEquivalent = EdBatteryCurrent.TheElementDataRecord.GetMinuteEquivalentOfLastSecondsSincLastShift();
                TempEBatCurAnalyser.Refresh(startTime, GetTotalBatteryCapacity(),
                    DcSysConfiguration.BatteryCfg.PeukertNumber.Value,
                    DcSysConfiguration.BatteryCfg.MaxDepthOfDischarge.Value, minuteEquivalent);

                CompasGlobals.LogMgr.LogStringsBattery.Debug(TempEBatCurAnalyser.GetSummary());

                float actautonomy = TempEBatCurAnalyser.DischargedAminutes;
                ActualBatteryCurrentIntegrationAh = actautonomy/60;
                BatteryStateOfCharge.Value = TempEBatCurAnalyser.CalculatedSoc;
                CalculatedMinutesAutonomy.Value =
                    TempEBatCurAnalyser.GetAutonomyInMinutesAt(MyDcOutput.CurrentLoad.Value);
            }
        }

        private void ManageRectifiersIfNoMcu()
        {
        }

        #endregion
    }
}
