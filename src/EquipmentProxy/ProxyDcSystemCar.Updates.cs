/*
 * Keeps the proxy of a DC power system in step with its CAN nodes: rectifier presence and counts,
 * output and battery measurements, the DC mode and battery-test results, the electronic LVD,
 * rectifier remote-off bitfields and a voltage setpoint offset. When ProxyOptions.ModeWithMcu is
 * set, most values come from the master MCU node and its slave MCU nodes, one MCU per rack.
 * Otherwise they are built from each rectifier's own proxy. Shared fields link the methods.
 * _numberOfRackWithMcu, set in UpdateRectifierPresence, sizes the per-rack bitfield in
 * ManageRemoteOff, and NumberRectMaxByRack, refreshed in UpdateRectifierNumbers, drives the rack
 * and slot arithmetic in both. The previous-value fields, timers and tick stamps rely on these
 * methods being called repeatedly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Equipments;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;
using LicInfo = ZalmeMex.Elements.SomeEnum.LicOptions;
using ZalmeMex.Features.Strings;
using ZalmeMex.TimeLib;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    public partial class ProxyDcSystemCar : ProxyDcSystem
    {
        /// <summary>
        /// Update the member DicoOfRectifiers (adding or removing Rectifier detected by MCU, forcing Od1F20....
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateRectifierPresence()
        {
            // First pass: make sure each known rectifier has a car proxy, since the rest of the
            // method reads ProxyRectifierCar without checking for null.
            foreach (Rectifier rect in DicoOfRectifiers.Values)
            {
                // CheckProxyCar is only tried while the proxy is still missing, so a rectifier
                // whose proxy is already bound is not re-checked.
                if (rect.ProxyRectifierCar == null)
                {
                    rect.CheckProxyCar();
                }

                if (ProxyOptions.SupportRescueBranch && rect.ProxyRectifierCar != null) // This is necessary (because the DCOP performs a verification that ths not even done with the MCU ...
                {
                    // The rescue-branch flag is recomputed from the declared list on each call, so
                    // removing an id from ListRectifierRescueBranchDeclared clears the flag the
                    // next time this runs.
                    rect.ProxyRectifierCar.DeclaredAsRescueBranch = ListRectifierRescueBranchDeclared.Contains(rect.Id);
                }
            }

            // The +1 counts the master MCU, so one slave gives 2 racks and no slave gives 1.
            _numberOfRackWithMcu = (uint)(MyNodesMcuSlave.Count + 1);


            // Compute the number of rect max (configured or theoretical)
            if (ProxyOptions.ModeFullCan)
            {
                // In full-CAN mode the maximum is the size of the rectifier node-id range,
                // counting both ends: with FirstRectNodeId 10 and LastRectNodeId 33 the maximum is
                // 24.
                _numberRectMaxTotal = MyDcSystem.LastRectNodeId - MyDcSystem.FirstRectNodeId + 1;
            }
            else
            {
                // With an MCU the maximum is the number of racks times the slots per rack: 2 racks
                // of 12 give 24.
                _numberRectMaxTotal = _numberOfRackWithMcu * NumberRectMaxByRack;
            }


            // Updating for each know rect (using and excluding McU/slave)
            foreach (uint rectId in DicoOfRectifiers.Keys)
            {
                // Rectifier ids are 1-based and numbered rack after rack. Rack 0 is served by the
                // master MCU, and rack n by slave n-1.
                int rackId = 1;
                if (NumberRectMaxByRack != 0)
                {// If the NumberRectMaxByRack is defined to 0 then we can not compute the rackId. Have a look in DC_GenerateAccess
                    // With 12 per rack, id 12 gives rack 0 and id 13 gives rack 1, because of the
                    // -1 before the division.
                    rackId = (int)((rectId - 1)/NumberRectMaxByRack);
                }

                // The slot inside the rack is 1-based: with 12 per rack, id 13 gives slot 1 and id
                // 24 gives slot 12. When NumberRectMaxByRack is 0, rackId stays 1 and the slot
                // equals rectId minus 0.
                int rectIdInRack = (int)(rectId - NumberRectMaxByRack * rackId);
                // A rectifier whose rack has no slave MCU ends with myNodeMcu null, and its
                // presence is then judged from CAN alone in the branch below.
                NodeMcu myNodeMcu = MyNodeMcuMaster;
                if (rackId > 0)
                {
                    if (MyNodesMcuSlave.Count >= rackId)
                    {
                        myNodeMcu = MyNodesMcuSlave[rackId - 1];
                    }
                    else
                    {
                        myNodeMcu = null;
                    }
                }



                //In the case of the electronic LVD do not use analog
                if ((myNodeMcu == null) || (McuModel == PellaNors.Adio12Mcu) ||  (McuModel == PellaNors.MCU300Vdc))
                {
                    // Without usable MCU analog data (no MCU for the rack, or an Adio12 or 300 Vdc
                    // MCU), a working CAN link alone marks the rectifier present.
                    if (DicoOfRectifiers[rectId].ProxyRectifierCar.CanIsOk)
                    {
                        DicoOfRectifiers[rectId].Present = true;
                    }
                    else
                    {
                        if (ListRectifierDeclared.Contains(rectId) || ListRectifierRescueBranchDeclared.Contains(rectId))
                        {
                            // A declared rectifier (normal or rescue) that lost CAN keeps its
                            // previous Present value. A missing declared rectifier therefore does
                            // not silently leave the present count.
                            continue;
                        }
                        else
                        {
                            // An undeclared rectifier that lost CAN is marked absent, and the
                            // loop goes on to the next one.
                            DicoOfRectifiers[rectId].Present = false;
                            continue;
                        }
                    }
                }
                else
                {

                    #region McuModel is PellaNors.Mcu3048M6

                    // Absence reported by the MCU goes on to the next rectifier; the analog fields
                    // of this one are left unchanged.
                    if (!myNodeMcu.RectIsPresent(rectIdInRack))
                    {
                        // When the MCU reports the slot empty, the rectifier is absent no matter
                        // what its CAN state is.
                        DicoOfRectifiers[rectId].Present = false;
                        continue;
                    }

                    if (myNodeMcu.RectIsPresent(rectIdInRack)) // Item 1738 dcSyst declared rect it present when analog of MCu is ok
                    {
                        // Control only reaches this point when RectIsPresent returned true just
                        // above, so the rectifier is marked present.
                        DicoOfRectifiers[rectId].Present = true;
                    }

                    // The analog status of this slot is copied from the rack's MCU into the
                    // rectifier proxy. All six values are read with the same in-rack slot number.
                    DicoOfRectifiers[rectId].ProxyRectifierCar.AnalogDcFail = myNodeMcu.RectIsDcFail(rectIdInRack);
                    DicoOfRectifiers[rectId].ProxyRectifierCar.AnalogPresent = myNodeMcu.RectIsPresent(rectIdInRack);
                    DicoOfRectifiers[rectId].ProxyRectifierCar.AnalogOvt = myNodeMcu.RectIsOvt(rectIdInRack);
                    DicoOfRectifiers[rectId].ProxyRectifierCar.AnalogRemoteoff = myNodeMcu.RectIsRemoteOff(rectIdInRack);
                    DicoOfRectifiers[rectId].ProxyRectifierCar.AnalogAcFail = myNodeMcu.RectIsAcFail(rectIdInRack);
                    DicoOfRectifiers[rectId].ProxyRectifierCar.AnalogCurrent = myNodeMcu.RectOutputCurrent(rectIdInRack);
                }

                #endregion
            }


            // Adding Rect node id not already known by the MCU
            if (ProxyOptions.ModeWithMcu)
            {
                // Scans every MCU slot in every rack with an MCU. When NumberRectMaxByRack is 0
                // the upper bound is 0 and the loop does not run.
                for (uint rectId = 1; rectId <= NumberRectMaxByRack * _numberOfRackWithMcu; rectId++)
                {
                    if (rectId > NumberRectMaxByRack)
                    {
                        // With 12 per rack, id 15 gives rack 1, slot 3, and is checked on slave
                        // index 0.
                        uint rackId = (rectId - 1)/NumberRectMaxByRack;
                        uint rectIdInRack = rectId - (NumberRectMaxByRack*rackId);

                        // rackId is at most _numberOfRackWithMcu - 1, which equals
                        // MyNodesMcuSlave.Count, so rackId - 1 stays inside the slave list.
                        if ((MyNodesMcuSlave[(int) rackId - 1] != null) && (MyNodesMcuSlave[(int)rackId - 1].RectIsPresent((int) rectIdInRack)) && (!DicoOfRectifiers.ContainsKey(rectId)))
                        {
                            // A rectifier the MCU reports in a slot, but that is not yet in
                            // DicoOfRectifiers, is created or fetched from the device inventory
                            // under its logical id.
                            Rectifier.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, MyDcSystem, rectId, 0);
                        }
                    }
                    else
                    {
                        // Ids up to one rack's size are checked on the master MCU with the id
                        // itself as the slot.
                        if (MyNodeMcuMaster.RectIsPresent((int) rectId) && (!DicoOfRectifiers.ContainsKey(rectId)))
                        {
                            Rectifier.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, MyDcSystem, rectId, 0);
                        }
                    }
                }
            }

            // Adding Rect node id not cofigured in the MCU (minidriver 2.20 start on 1000 instead of 900)
            if (ProxyOptions.ModeFullCan)
            {
                // The loop walks logical ids 1 to (LastRectNodeId - FirstRectNodeId + 1), not node
                // ids: with node ids 10 to 33 it checks ids 1 to 24.
                for (uint i = 0; i <= MyDcSystem.LastRectNodeId - MyDcSystem.FirstRectNodeId; i++)
                {
                    if (!DicoOfRectifiers.ContainsKey(i + 1))
                    {
                        // In full-CAN mode only declared or rescue-declared ids are created. An
                        // undeclared id that is missing stays unknown.
                        if (ListRectifierDeclared.Contains(i + 1) || ListRectifierRescueBranchDeclared.Contains(i + 1))
                        {
                            Rectifier.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, MyDcSystem, i + 1, 0);
                        }                       
                    }
                }
            }
        }


        /// <summary>
        /// Binds the electronic LVD/distribution node and publishes its product descriptions once.
        /// If no such node is found, the node is dropped and predefined battery configurations are
        /// turned off.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ManagerElectronicLvdIfAny()
        {
            // Nothing is done, not even the reset in the else branch below, when there is no MCU.
            if (!ProxyOptions.ModeWithMcu) //That means that no LVD can be used (only case where we use the MCU3048, as it has been decided to use the CG SGE table $090)
            {
                return;
            }// thus all the associated code will be avoided

            // When no node id is listed yet, the default LVD node id 120 + DC system Id is used if
            // that node exists. System 1 looks for node 121.
            if ((_electronicNodeIdList.Count == 0) && (CompasMonitoringGlobals.Devices.DicoNodeLvDs.Contains(120u + MyDcSystem.Id)))
            {
                _electronicNodeIdList.Add(120u + MyDcSystem.Id);
            }


            if (_electronicNodeIdList.Count > 0)
            {
                // The MyNodeLvd == null guard makes the binding and the description elements
                // happen once: later calls find the node already set and skip this block.
                if ((MyNodeLvd == null)&&(CompasMonitoringGlobals.Devices.DicoNodeLvDs.Contains(_electronicNodeIdList[0])))
                {
                    MyNodeLvd = CompasMonitoringGlobals.Devices.DicoNodeLvDs[_electronicNodeIdList[0]]; // After catching the node from the MCU

                    #region ElementDescription
                    // Each description reads MyNodeLvd through a lambda, so it reports the node's
                    // value at the time it is read, not at the time it is built.
                    ElementDescription electronicLvdProductNameElement = new ElementDescription(BindedEqu, 31u, CStr.DcSyst.DistributionModuleProductName, CStr.Gen.Description, CStr.Gen.ProductInfo, () => MyNodeLvd.ProductName, "The product name of the Electronic Distribution/LVD Module");
                    ElementDescription electronicLvdHardwareReferenceElement = new ElementDescription(BindedEqu, 32u, CStr.DcSyst.DistributionModuleHardwareReference, CStr.Gen.Description, CStr.Gen.ProductInfo, () => MyNodeLvd.HwInfo, "The hardware reference of the Electronic Distribution/LVD Module");
                    ElementDescription electronicLvdSoftwareReferenceElement = new ElementDescription(BindedEqu, 34u, CStr.DcSyst.DistributionModuleSoftwareReference, CStr.Gen.Description, CStr.Gen.ProductInfo, () => MyNodeLvd.SwInfo, null, "The software reference of the Electronic Distribution/LVD Module", LicInfo.Asset);
                    ElementDescription electronicLvdSerialNumberElement = new ElementDescription(BindedEqu, 36u, CStr.DcSyst.DistributionModuleSerialNumber, CStr.Gen.Description, CStr.Gen.ProductInfo, () => MyNodeLvd.SerialNumber, null, "The serial number of the Electronic Distribution/LVD Module", LicInfo.Asset);
                    ElementDescription electronicLvdManufacturingDateElement = new ElementDescription(BindedEqu, 38u, CStr.DcSyst.DistributionModuleManufacturingDate, CStr.Gen.Description, CStr.Gen.ProductInfo,  () => MyNodeLvd.MfgDate, null, "The manufacturing date of the Electronic Distribution/LVD Module", LicInfo.Asset);
                    #endregion
                }
            }
            else
            {
                // Reached only when no LVD node id is known, either listed or found at 120 + Id.
                MyNodeLvd = null;
                TheBatteryPredefinedConfigurations.Enabled = false;
            }
        }

        /// <summary>
        /// trigger event in case of state changed from mcu
        /// get NiMH mode when NiMH is activated
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CheckForDcModeChange()
        {
            #region Mcu Mode
            // Reads the DC mode from the master MCU, records the edges of mains failure and of
            // battery tests, and when the mode changes adds a DCModeChanged event. It also
            // refreshes the NiMH battery mode when supported.
            DCMode newMcuMode;
            if (ProxyOptions.ModeWithMcu)
            {
                // The raw MCU value is cast to DCMode. Without an MCU, the mode is always Float.
                newMcuMode = (DCMode) MyNodeMcuMaster.CodcMode.Value;
                // On the 300 Vdc MCU a Float report while the mains-failure alarm is on is turned
                // into ACFailure.
                if ((McuModel == PellaNors.MCU300Vdc) && (newMcuMode == DCMode.Float) && Ea06MainsFailure.IsOn)
                {
                    newMcuMode = DCMode.ACFailure; //on this MCU there is no indication on 0x2100/6 when rect are not on, so we can not trust it
                }
            }
            else
            {
                newMcuMode = DCMode.Float;
            }
            #endregion

            // The branches below compare the new mode with the old _myDcMode, which is only
            // overwritten at the end, so the order matters.
            if (newMcuMode != _myDcMode)
            {
                if (_myDcMode == DCMode.ACFailure)
                {
                    // Leaving ACFailure stamps the end of the mains failure, and entering it
                    // stamps the start. A direct switch from ACFailure to another mode sets only
                    // the end stamp.
                    _tickstampLastMainsFailEnd = CompasStaticVars.CachedTickCount;
                }
                if(newMcuMode == DCMode.ACFailure)
                {
                    _tickstampLastMainsFailStart = CompasStaticVars.CachedTickCount;
                }
                if (newMcuMode == DCMode.BatteryTest)
                {
                    // The start time is kept for the discharge record and the duration computed
                    // when the test ends.
                    BatteryTestStartTime = CompasStaticVars.CachedNow;

                    // The current battery-test state is saved for string 1 when the last test
                    // covered all strings or string 1. It is saved for string 2 only with the
                    // two-string, two-LVD, one-shunt option and a Bat2 test.
                    if ((lastBatTestOptions == BatTestOptions.BatAll) || (lastBatTestOptions == BatTestOptions.Bat1))
                    {
                        _myPreviousBatteryTestState = _myBatteryTestState;
                    	}
					else if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt && (lastBatTestOptions == BatTestOptions.Bat2))
					{
						_myPreviousBatteryTestState2 = _myBatteryTestState2;													
					}

                }
                else if(_myDcMode==DCMode.BatteryTest) //Browse when exiting Bt mode
               {
                   // The else-if runs only when the old mode was BatteryTest and the new mode
                   // differs, which is the end of a test.
                   _hasJustExitedBattTestMode = true;
                    if (MyNodeMcuMaster != null)
                    {
                        // flush its state to 0 at the end of the Bt
                        MyNodeMcuMaster.CoBatteryTestState.AskRefreshSoonerAndInvalidate();
						if (McuModel == PellaNors.MCU300Vdc)
						{
							// On the 300 Vdc MCU the battery info is zeroed, copied into the
							// custom battery status, and both battery-disconnect alarms are forced
							// clear. Their DelayClearCounter is set to 100 first.
							MyNodeMcuMaster.CalnoraOd.OdBattInfo.Value = 0;
							TheBatteryVar.BatteryCustomStatus.Value = MyNodeMcuMaster.CalnoraOd.OdBattInfo.Value;
							Ea41Batt1Disc.DelayClearCounter = 100;
							MyDcSystem.ForceAlarmState(false, Ea41Batt1Disc);
							Ea42Batt2Disc.DelayClearCounter = 100;
							MyDcSystem.ForceAlarmState(false, Ea42Batt2Disc);					
    					}
                    }
                    try
                    {
                        // The discharge record is built from the recorded battery current, bus
                        // voltage and battery temperature, starting at BatteryTestStartTime.
                        ElementBatteryDischargingRecord disChRecord = new ElementBatteryDischargingRecord(_edBatteryCurrent.TheElementDataRecord,
                            _edBusVoltage.TheElementDataRecord, _edTempBat.TheElementDataRecord, BatteryTestStartTime);
                        // The last results become the previous results before the new ones are
                        // written, so two tests are always available for comparison.
                        _previousBatTestDischargedCapacity.Value = _lastBatTestDischargedCapacity.Value;
                        _previousBatTestDischargedCapacityAh.Value = _lastBatTestDischargedCapacityAh.Value;
                        _previousBatTestFinalVoltage.Value = _lastBatTestFinalVoltage.Value;
                        _previousBatteryTestDuration.Value = _lastBatteryTestDuration.Value;
                        // The discharged capacity as a percentage is Ah * 100 / configured
                        // capacity: 50 Ah from a 200 Ah battery gives 25.
                        _lastBatTestDischargedCapacityAh.Value = disChRecord.GetDischargedAh();
                        _lastBatTestDischargedCapacity.Value = _lastBatTestDischargedCapacityAh.Value*100/_sysModel.MyConfigBattery.Capacity;
                        DateAvMinMax busMinMax = _edBusVoltage.TheElementDataRecord.LastSeconds.GetDateMinMaxAv(CompasStaticVars.CachedNow, 60);
                        // The final voltage is the lower of the record's final voltage and the
                        // minimum bus voltage that GetDateMinMaxAv returns for the window of 60
                        // ending now.
                        _lastBatTestFinalVoltage.Value = Math.Min(disChRecord.GetFinalVoltage(), busMinMax.Min);
                        // The duration is stored in minutes, as a float.
                        _lastBatteryTestDuration.Value = Convert.ToSingle(((CompasStaticVars.CachedNow - BatteryTestStartTime).TotalMinutes));

                        disChRecord.SaveAsCSV(MyDcSystem.Id);
                    }
                    catch (Exception ex)
                    {
                        // A failure while computing or saving is logged and swallowed. Fields
                        // assigned before the failure keep their new values, and the mode change
                        // below still happens.
                        CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
                    }
                }
                // The new mode is stored before the event is built, so the event text names the
                // mode just entered.
                _myDcMode = newMcuMode;
                MyDcSystem.AddEvent(new ElementEvent(0, new StrPtrEventName(CStr.Event.DCModeChanged, StrPtr.New(SomeEnum.DCModeToString(_myDcMode))), CStr.Gen.System, null, SeverityType.None, EventType.Information));
            }

            // The NiMH mode is refreshed on every call, not only when the DC mode changes, and
            // only when the master exposes its NiMH object.
            if (ProxyOptions.McuSupportNiMh && (MyNodeMcuMaster != null) && (MyNodeMcuMaster.NiMhOD != null)) // A lil' bit tricky with the AlphaBcol_MinidriverIsUsed compiler switch
            {
                _myNimhBatMode = (NiMHBatMode) MyNodeMcuMaster.NiMhOD.OdBatMode.Value;
            }
        }

        /// <summary>
        /// Builds a string of "[DAid=value]" items for the given element ids, separated by commas.
        /// An empty list gives an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ExtraInfos(List<uint> list)
        {
            string extraInfo = "";
            foreach (uint id in list)
            {
                // A comma is added only before an item that follows an earlier one and whose id is
                // in TableData. Ids 5 and 7 give "[DA5=x],[DA7=y]".
                if ((TableData.Contains(id))&&(extraInfo!=""))
                {
                    extraInfo += ","; // yield appropriate separator
                }
                extraInfo += ExtraInfo(TableData[id]);
            }
            return extraInfo;
        }

        /// <summary>
        /// Formats one element as "[DA" + id + "=" + value string + "]". For element 12 with value
        /// "3.5" this gives "[DA12=3.5]".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ExtraInfo(ElementData ed)
        {
            return "[DA" + ed.Id  + "=" + ed.ValueString + "]";
        }

        /// <summary>
        /// Returns the configured battery capacity from the system model. The same value is the
        /// divisor for the discharged-capacity percentage in CheckForDcModeChange.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float GetTotalBatteryCapacity()
        {
            return _sysModel.MyConfigBattery.Capacity;

        }

        /// <summary>
        /// Compute the number of rect present, off, ...
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateRectifierNumbers()
        {
            // Counts are built in locals and copied to the fields only at the end, so the fields
            // never show a half-counted state.
            uint numberRectPresent = 0;
            uint numberRectAbsent = 0;
            uint numberRectActive = 0;
            uint numberRectAcFail = 0;
            uint numberRectDcFail = 0;
            uint numberRectRemoteOff = 0;
            uint numberRectOvt = 0;

            // The rescue-branch counters are only filled in the non-MCU branch below. With an MCU
            // that gives analog rectifier info they stay 0.
            uint numberRescueRectPresent = 0;
            uint numberRescueRectActive = 0;
            uint numberRescueRectInputFail = 0;
            uint numberRescueRectRemoteOff = 0;
            uint numberRescueRectOvt = 0;
            uint numberRescueRectDcFail = 0;

            if (ProxyOptions.ModeWithMcu && ProxyOptions.McuHasAnalogRectifierInfo)
            {
                if(MyNodeMcuMaster.CoNumberRectMax.Valid)
                {
                    // NumberRectMaxByRack is refreshed only from a valid MCU value. Otherwise it
                    // keeps its old value, which the rack and slot arithmetic in
                    // UpdateRectifierPresence and ManageRemoteOff also uses.
                    NumberRectMaxByRack = MyNodeMcuMaster.CoNumberRectMax.Value;
                }
                //Get the sumarized indication from the master MCU
                numberRectPresent = MyNodeMcuMaster.CoNumberRectPresent.Value;
                numberRectAbsent = MyNodeMcuMaster.CoNumberRectAbsent.Value;
                numberRectActive = MyNodeMcuMaster.CoNumberRectActive.Value;
                numberRectAcFail = MyNodeMcuMaster.CoNumberRectAcFail.Value;
                numberRectDcFail = MyNodeMcuMaster.CoNumberRectDcFail.Value;
                numberRectRemoteOff = MyNodeMcuMaster.CoNumberRectRemoteOff.Value;
                numberRectOvt = MyNodeMcuMaster.CoNumberRectOvt.Value;

                //Add the info from the slave MCU
                foreach (NodeMcu nodeMcuSlave in MyNodesMcuSlave)
                {
                    if (nodeMcuSlave != null)
                    {
                        numberRectPresent += nodeMcuSlave.CoNumberRectPresent.Value;
                        numberRectAbsent += nodeMcuSlave.CoNumberRectAbsent.Value;
                        numberRectActive += nodeMcuSlave.CoNumberRectActive.Value;
                        numberRectAcFail += nodeMcuSlave.CoNumberRectAcFail.Value;
                        numberRectDcFail += nodeMcuSlave.CoNumberRectDcFail.Value;
                        numberRectRemoteOff += nodeMcuSlave.CoNumberRectRemoteOff.Value;
                        numberRectOvt += nodeMcuSlave.CoNumberRectOvt.Value;
                    }
                }

                //If MCU 3048 is used with Ea62, the rectifiers of the Ea62 are declared as slave modules
                // so they are NOT computed by the Mcu->CoNumberRect*
                // So we add the necessary things by hand
                if (McuModel == PellaNors.MCU3048M6)
                {
                    foreach (uint id in DicoOfRectifiers.Keys)
                    {
                        // Only ids beyond the MCU slots (racks with MCU times slots per rack) are
                        // added by hand. Rectifiers inside the slots are already in the MCU
                        // totals.
                        if (id > (_numberOfRackWithMcu * NumberRectMaxByRack) && (DicoOfRectifiers[id].Present))
                        {
                            numberRectPresent++;
                            // Each present rectifier lands in exactly one state, checked in this
                            // order: remote off, DC fail, AC fail, otherwise active.
                            // Overtemperature is counted on its own, so it can add to any of them.
                            if(DicoOfRectifiers[id].ProxyRectifierCar.RemoteOff)
                            {
                                numberRectRemoteOff++;
                            }
                            else
                            if(DicoOfRectifiers[id].ProxyRectifierCar.DcFail)
                            {
                                numberRectDcFail++;
                            }
                            else
                            if(DicoOfRectifiers[id].ProxyRectifierCar.AcFail)
                            {
                                numberRectAcFail++;
                            }
                            else
                            {
                                numberRectActive++;
                            }
                            if (DicoOfRectifiers[id].ProxyRectifierCar.Ovt)
                            {
                                numberRectOvt++;
                            }
                        }
                    }
                }
                
            }
            else
            {
                foreach (uint id in DicoOfRectifiers.Keys)
                {
                   // Without MCU analog info every known rectifier is counted from its proxy,
                   // split between the main branch and the rescue branch.
                   if (!DicoOfRectifiers[id].ProxyRectifierCar.IsInRescueBranch)
                    {

                        if (DicoOfRectifiers[id].Present)
                        {
                            numberRectPresent++;
                            if (DicoOfRectifiers[id].ProxyRectifierCar.RemoteOff)
                            {
                                numberRectRemoteOff++;
                            }
                            else
                            if (DicoOfRectifiers[id].ProxyRectifierCar.DcFail)
                            {
                                numberRectDcFail++;
                            }
                            else
                            if (DicoOfRectifiers[id].ProxyRectifierCar.AcFail)
                            {
                                numberRectAcFail++;
                            }
                            else
                            {
                                numberRectActive++;
                            }

                            if (DicoOfRectifiers[id].ProxyRectifierCar.Ovt)
                            {
                                numberRectOvt++;
                            }
                        }
                    }
                    else
                    { // rescue branch
                       if (DicoOfRectifiers[id].Present)
                        {
                            numberRescueRectPresent++;
                            if (DicoOfRectifiers[id].ProxyRectifierCar.RemoteOff)
                            {
                                numberRescueRectRemoteOff++;
                            }
                            else
                            if (DicoOfRectifiers[id].ProxyRectifierCar.DcFail)
                            {
                                numberRescueRectDcFail++;
                            }
                            else
                            if (DicoOfRectifiers[id].ProxyRectifierCar.AcFail)
                            {
                                // For rescue-branch rectifiers an AC fail is counted as an input
                                // fail.
                                numberRescueRectInputFail++;
                            }
                            else
                            {
                                numberRescueRectActive++;
                            }

                            if (DicoOfRectifiers[id].ProxyRectifierCar.Ovt)
                            {
                                numberRescueRectOvt++;
                            }
                        }
                    }
                }
            }

            // The previous present and active counts are kept before overwriting, so a later
            // comparison can see a change between two calls.
            _numberRectPresentPrevious = _numberRectPresent;
            _numberRectPresent = numberRectPresent;
            _numberRectAbsent = numberRectAbsent;
            _numberRectActivePrevious = _numberRectActive;
            _numberRectActive = numberRectActive;
            _numberRectAcFail = numberRectAcFail;
            // The remote-off count is at least the number of rectifiers this system has asked to
            // turn off, automatically or by forced condition, even if the units report fewer.
            _numberRectRemoteOff = (uint)Math.Max(numberRectRemoteOff, ListAutomaticRectifierOffId.Count + ListForcedOffRectifierWithCondition.Count);
            // Remote-off units are taken out of the DC-fail count, which is clamped at 0 so the
            // uint cannot wrap: 5 DC fail and 2 remote off give 3, while 6 remote off give 0.
            if (_numberRectRemoteOff > numberRectDcFail)
            {
                _numberRectDcFail = 0;
            }
            else
            {
                _numberRectDcFail = numberRectDcFail - _numberRectRemoteOff;
            }
            _numberRectOvt = numberRectOvt;

            // The rescue-branch counts are published as the DC-powered rectifier counts.
            _numberDcPoweredRectPresent = numberRescueRectPresent;
            _numberDcPoweredRectActive = numberRescueRectActive;
            _numberDcPoweredRectInputFail = numberRescueRectInputFail;
            _numberDcPoweredRectRemoteOff = numberRescueRectRemoteOff;
            _numberDcPoweredRectOvt = numberRescueRectOvt;
            _numberDcPoweredRectDcFail = numberRescueRectDcFail;
        }

        /// <summary>
        /// Summation of the CurrentOutput of available rect -> 2 set one for the rescue branch 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateSumOfCurPow()
        {
            // The maximum and actual currents and powers are summed separately for the main branch
            // and the rescue branch, and the load and the percentage system load are derived from
            // them.
            float sumCur = 0F;
            float sumPow = 0F;
            float sumCurMax = 0F;
            float sumPowMax = 0F;

            float rescueSumCurMax = 0F;
            float rescueSumPowMax = 0F;
            float rescueSumCurrent = 0F;
            foreach (Rectifier rect in DicoOfRectifiers.Values)
            {
                if (rect.ProxyRectifierCar.IsInRescueBranch)
                {
                    // Every rectifier in the dictionary is summed, present or not, so an absent
                    // unit counts with whatever values its proxy still holds.
                    rescueSumCurMax += rect.ProxyRectifierCar.OutputCurrentMax.Value;
                    rescueSumPowMax += rect.ProxyRectifierCar.OutputPowerMax.Value;
                    rescueSumCurrent += rect.ProxyRectifierCar.OutputCurrent.Value;
                }
                else
                {
                    sumCurMax += rect.ProxyRectifierCar.OutputCurrentMax.Value;
                    sumPowMax += rect.ProxyRectifierCar.OutputPowerMax.Value;
                    sumCur += rect.ProxyRectifierCar.OutputCurrent.Value;
                }
            }
            TheOutput.PowerMax = sumPowMax;
            TheOutput.CurrentMax = sumCurMax;
            TheOutput.Current = sumCur;
            TheOutput.ConverterPowerMax = rescueSumPowMax;
            TheOutput.ConverterCurrentMax = rescueSumCurMax;
            TheOutput.ConverterCurrent = rescueSumCurrent;
            // The powers use TheOutput.Voltage and TheBatteryVar.Current as UpdateMeasurements
            // last wrote them.
            TheOutput.Power = TheOutput.Voltage * TheOutput.Current;
            TheBatteryVar.Power = TheOutput.Voltage * TheBatteryVar.Current;
            TheOutput.ConverterPower = TheOutput.Voltage * TheOutput.ConverterCurrent;

            // The load current is what the rectifiers deliver minus the battery current: 50 A
            // output with 10 A battery current gives 40 A of load.
            TheOutput.CurrentLoad = TheOutput.Current - TheBatteryVar.Current;
            TheOutput.PowerLoad = TheOutput.Voltage * TheOutput.CurrentLoad;

            if (TheOutput.PowerMax != 0)
            {
                // With 2400 W delivered and a 6000 W maximum the load is 40. With no rectifier
                // power available (maximum 0), the load is reported as 100 instead of dividing by
                // zero.
                _dcSystemLoad = 100F * TheOutput.Power / TheOutput.PowerMax;
            }
            else
            {
                _dcSystemLoad = 100;
            }
        }


        #region Measurements
        /// <summary>
        /// Update : Output Voltage, Battery *, DcSystemTotalPowerLoadPresent/CurrentLoad
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateMeasurements()
        {
            if (ProxyOptions.ModeWithMcu)
            {
                // With an MCU, the bus voltage and the string 1 battery current come from the
                // master MCU.
                TheOutput.Voltage = MyNodeMcuMaster.CoVbus.Value;
                TheBatteryVar.CurrentString1 = MyNodeMcuMaster.CoIBat.Value;

                if (McuModel == PellaNors.MCU3048M6)
                {
                    // On the 3048 MCU the second and third battery strings are measured by slave
                    // MCUs 0 and 1. With fewer slaves, CurrentString2 and CurrentString3 are not
                    // written here and keep their earlier values.
                    if (MyNodesMcuSlave.Count > 0)
                    {
                        // A string's current is used only if the system has that many strings and
                        // the slave's reading is valid; otherwise it is set to 0.
                        if ((TheBatteryVar.NumberOfString > 1) && (MyNodesMcuSlave[0].CoIBat.Valid))
                        {
                            TheBatteryVar.CurrentString2 = MyNodesMcuSlave[0].CoIBat.Value;
                            // The configured shunt rating of the string is pushed to the slave's
                            // shunt configuration, which CheckAndUpdateIfNecessary writes only
                            // when needed.
                            CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBattery.Shunt2RatingAt60mV, MyNodesMcuSlave[0].CoConfConfShuntCurrentMax1);
                        }
                        else
                        {
                            TheBatteryVar.CurrentString2 = 0;
                        }
                    }
                    if (MyNodesMcuSlave.Count > 1)
                    {
                        if ((TheBatteryVar.NumberOfString > 2) && (MyNodesMcuSlave[1].CoIBat.Valid))
                        {
                            TheBatteryVar.CurrentString3 = MyNodesMcuSlave[1].CoIBat.Value;
                            CanOpenNode.CheckAndUpdateIfNecessary(_sysModel.MyConfigBattery.Shunt3RatingAt60mV, MyNodesMcuSlave[1].CoConfConfShuntCurrentMax1);
                        }
                        else
                        {
                            TheBatteryVar.CurrentString3 = 0;
                        }
                    }
                }
                else
                {
                    TheBatteryVar.CurrentString2 = 0;
                    TheBatteryVar.CurrentString3 = 0;
                }
                // The total battery current is the sum of the three string currents, where an
                // unused string adds 0.
                TheBatteryVar.Current = TheBatteryVar.CurrentString1 + TheBatteryVar.CurrentString2 + TheBatteryVar.CurrentString3;
                TheBatteryVar.Temperature = MyNodeMcuMaster.CoTempBat.Value;
                if (MyNodeMcuMaster.CalnoraOd != null)
                {
                    _vSense4 = MyNodeMcuMaster.CalnoraOd.OdVsymFiltered.Value;
                    _vSense5 = MyNodeMcuMaster.CalnoraOd.OdV241Filtered.Value;
                    _vSense6 = MyNodeMcuMaster.CalnoraOd.OdCalnoraSymDischargeResistor.Value;
                    // The Calnora values and the custom battery status are read only when the
                    // master exposes that object. Otherwise the status keeps its last value, and
                    // the polarity checks below read it.
                    TheBatteryVar.BatteryCustomStatus.Value = MyNodeMcuMaster.CalnoraOd.OdBattInfo.Value;
                }

                if (TheBatteryVar.BatteryCustomStatus.Bat1PolAlarm)
                {
                    // A polarity alarm on a battery replaces its voltage reading with -1, so the
                    // alarm is not hidden by a plausible value.
                    _vSense1 = -1; // Force 0
                }
                else
                {
                    _vSense1 = MyNodeMcuMaster.CoVBat1.Value;
                }
                if (TheBatteryVar.BatteryCustomStatus.Bat2PolAlarm)
                {
                    _vSense2 = -1; // Force 0
                }
                else
                {
                    _vSense2 = MyNodeMcuMaster.CoVBat2.Value;
                }
                _vSense3 = MyNodeMcuMaster.CoVBat3.Value;
                _temperatureAmbient = MyNodeMcuMaster.CoTempAmb.Value;
                _humidity = MyNodeMcuMaster.CoRelHumidity.Value;

            }
            else
            {
                // Without an MCU, the output voltage is the mean of the present rectifiers' output
                // voltages: 53.9 V and 54.1 V give 54.0 V. With none present it is 0. Battery
                // values are not updated in this branch.
                float sumVout = 0F;

                uint presentRect = 0;
                // Compute based on the Working (active) rect
                foreach (Rectifier rect in DicoOfRectifiers.Values)
                {
                    if (rect.Present)
                    {
                        sumVout += rect.ProxyRectifierCar.OutputVoltage.Value;
                        presentRect++;
                    }
                }

                if (presentRect > 0)
                {
                    TheOutput.Voltage = sumVout / presentRect;
                }
                else
                {
                    TheOutput.Voltage = 0;
                }
            }
        }

        /// <summary>
        /// Check that the MCU know the requierd LVD position ( = open)
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckLvdState()
        {
            // Applies the ForceOpenLvd timeout and sends an LVD command to the master MCU when the
            // wanted LVD or PLD state differs from the state the node holds.
            if (ProxyOptions.McuManageBattery)
            {
                if (TheBatteryVar.ForceOpenLvd) // Override as this is a HCDU application
                {
                    // The timeout applies only to the 0948, 0548 and 0948 NG MCU models.
                    if ((McuModel == PellaNors.MCU0948M4) || (McuModel == PellaNors.MCU0548M4)|| (McuModel == PellaNors.MCU0948M4NG))
                    {
                        // The force-open request is dropped when bit 17 of the alarm vector is
                        // still not set after more than 15000 ticks since TickLastForceOpen. A
                        // Major event records it.
                        if ((!AlarmVector(17, _alarmVector)) && (CompasStaticVars.CachedTickCount - TheBatteryVar.TickLastForceOpen > 15000))
                        {
                            TheBatteryVar.ForceOpenLvd = false; // after several second of trying, force clear open LvD (Extra and/or Elec) and close
                            DCsyst.AddEvent(new ElementEvent(0, CStr.Event.LvdClosedImpossibleToOpenElectronicLvd, CStr.DcSyst.LVD, null, SeverityType.Major, EventType.Information)); // A specific event to track when it happens (not supposed to anymore)
                        }
                    }
                }

                // The command is written only when at least one of the three flags differs from
                // the node's copy, so an unchanged state sends nothing.
                if ((TheBatteryVar.MustOpenLvd || TheBatteryVar.ForceOpenLvd) != MyNodeMcuMaster.MustOpenLvd ||
                    TheBatteryVar.MustUnlockLvd != MyNodeMcuMaster.MustUnlockLvd ||
                    MustCommandPld != MyNodeMcuMaster.MustCommandPld)
                {
                    MyNodeMcuMaster.WriteLvdLockCommand(TheBatteryVar.MustOpenLvd || TheBatteryVar.ForceOpenLvd, TheBatteryVar.MustUnlockLvd, MustCommandPld);
                }
            }
        }

        /// <summary>
        /// Picks which rectifiers should be remotely off, builds one bitfield per rack, and writes
        /// each bitfield to the master or slave MCU.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ManageRemoteOff()
        {
            if (ListForcedRectifierOffId.Count > 0)
            {
                // The PLC condition is evaluated only when some rectifiers are configured as
                // forced off. When it is true the forced list itself is used, not a copy.
                PlcConditionForcedRemoteOff = EvalRemoteOffCondition.GetBoolFromEval();
                if (PlcConditionForcedRemoteOff) // insert and override the ForcedRectifierOff
                {
                    ListForcedOffRectifierWithCondition = ListForcedRectifierOffId; // This list has been sort at start time
                }
                else
                {
                    ListForcedOffRectifierWithCondition = ListEmpty;
                }
            }
            else
            {
                ListForcedOffRectifierWithCondition = ListEmpty; // = No RectForceOff , global or per rect
            }

            // SmartMonitoring runs after the forced-off list is chosen and before _smartRectOn is
            // read below.
            SmartMonitoring();


            // One bitfield per rack, sized by _numberOfRackWithMcu from UpdateRectifierPresence.
            // Index 0 is the master's rack.
            int[] bitfield = new int[_numberOfRackWithMcu];
            int ii;
            for (ii = 0; ii < bitfield.Length; ii++)
            {
                bitfield[ii] = 0;
            }


            // When smart rectifier mode is on, the automatic off list replaces the forced list
            // entirely.
            List<uint> myListOfRectifierToBeOff = _smartRectOn ? ListAutomaticRectifierOffId : ListForcedOffRectifierWithCondition;
            foreach (uint id in myListOfRectifierToBeOff)
            {
                // With a per-rack size of 0 no rack slot can be computed (as in
                // UpdateRectifierPresence), so no rectifier's bit is set.
                if (DicoOfRectifiers.ContainsKey(id) && NumberRectMaxByRack != 0)
                {
                    int rackId = (int)((id - 1)/ NumberRectMaxByRack);
                    int rectIdInRack = (int) (id - NumberRectMaxByRack * rackId);
                    
                    if (bitfield.Length > rackId)
                    {
                        // Slot n sets bit n-1: with 12 per rack, id 14 is rack 1, slot 2, and adds
                        // 0x02 to bitfield[1]. Racks beyond the array are skipped.
                        bitfield[rackId] += 0x01 << (rectIdInRack -1) ;
                    }
                }
            }

            if ((ProxyOptions.ModeWithMcu) && ManageRemoteWithAnalog)
            {
                // Rack 0 goes to the master and rack n to slave n-1. CheckAndUpdateIfNecessary
                // writes only when needed, so repeated calls with the same bitfield cost nothing
                // extra.
                CanOpenNode.CheckAndUpdateIfNecessary((uint)bitfield[0], MyNodeMcuMaster.CoRectRemoteOff);
                for (int rackIndex = 1; rackIndex < bitfield.Length; rackIndex++)
                {
                    if (MyNodesMcuSlave[rackIndex -1] != null)
                    {
                        CanOpenNode.CheckAndUpdateIfNecessary((uint)bitfield[rackIndex], MyNodesMcuSlave[rackIndex - 1].CoRectRemoteOff);
                    }
                }
                
            }
        }

        /// <summary>
        /// If current on any shunt but the primary one is above limit, check for every shunt, and may decrease voltage if needed
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CheckCurrentLimitationOnOtherShunts()
        {
            // If shunt on Ea09 is not primary, we need to check its eventual exceeding current
            if (ProxyOptions.ModeWithMcu && McuModel == PellaNors.MCU3048M6) 
            {
                // The regulation step runs at most once every 3 seconds. The timer is restarted as
                // soon as it expires.
                if ((_timerRegulationLoopOtherShunts == null) || (_timerRegulationLoopOtherShunts.TimeIsUp))
                {
                    _timerRegulationLoopOtherShunts = new WaitForTicks(new TimeSpan(0, 0, 3));
                    float current1, current2, current3;
                    float currentMax1, currentMax2, currentMax3;
                    current1 = TheBatteryVar.CurrentString1;
                    current2 = TheBatteryVar.CurrentString2;
                    current3 = TheBatteryVar.CurrentString3;
                    currentMax1 = _sysModel.MyConfigBattery.ChLim1;
                    currentMax2 = _sysModel.MyConfigBattery.ChLim2;
                    currentMax3 = _sysModel.MyConfigBattery.ChLim3;
                    float margin1;
                    float margin2;
                    float margin3;
                    // Each margin is how far a string's current is above its charge limit. A
                    // positive value means the limit is exceeded.
                    margin1 = current1 - currentMax1;
                    margin2 = current2 - currentMax2;
                    margin3 = current3 - currentMax3;

                    float shuntAbsoluteCurrentMax1;
                    float shuntAbsoluteCurrentMax2;
                    float shuntAbsoluteCurrentMax3;
                    // The tolerance for each string is its shunt rating at 60 mV divided by 200: a
                    // 500 A shunt allows 2.5 A above the limit.
                    shuntAbsoluteCurrentMax1 = _sysModel.MyConfigBattery.ShuntRatingAt60mV / 200F;
                    shuntAbsoluteCurrentMax2 = _sysModel.MyConfigBattery.Shunt2RatingAt60mV / 200F;
                    shuntAbsoluteCurrentMax3 = _sysModel.MyConfigBattery.Shunt3RatingAt60mV / 200F;

                    // Only strings 2 and 3 are checked here.
                    if ((margin2 > shuntAbsoluteCurrentMax2) ||
                        (margin3 > shuntAbsoluteCurrentMax3))
                    {
                        // While either string is over its tolerance, the offset drops by 0.04 per
                        // step as long as it is above -10. The last step can go slightly below
                        // -10, for example from -9.99 to -10.03.
                        if (_compasVoltageConsigneOffset > -10F)
                        {
                            _compasVoltageConsigneOffset -= 0.04F;
                        }
                    }
                    else
                    {
                        // The offset recovers by 0.03 per step only when both strings are under
                        // their limits, and it is clamped at 0. With a margin between 0 and the
                        // tolerance, the offset is held.
                        if ((_compasVoltageConsigneOffset != 0) &&
                            (margin2 < 0) &&
                            (margin3 < 0))
                        {
                            _compasVoltageConsigneOffset += 0.03F;
                            if (_compasVoltageConsigneOffset > 0F)
                            {
                                _compasVoltageConsigneOffset = 0F;
                            }
                        }
                    }

                    // The offset is written to the master MCU on every 3-second step, even when it
                    // has not changed.
                    MyNodeMcuMaster.CoCompasVoltageSetpointOffset.Value = _compasVoltageConsigneOffset;
                }
            }
        }

        #endregion Measurements
    }
}
