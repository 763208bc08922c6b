/*
 * Drives a DC power system whose rectifiers sit in racks, each rack run by an MCU node over
 * CANopen: the master node for the first rack and slave nodes for the others. Commands write 1, or
 * a given value, to object entries on the master node, and most return quietly when there is no
 * master. InitConfig picks rectifier and DC system models from the MCU model. The alarm predicates
 * compare ambient temperature and humidity with thresholds and use the alarm's current state for
 * hysteresis. UpdateRectifierPresence maps each rectifier id to a rack and an index within that
 * rack, reads presence from the MCU or from CAN status, and creates rectifiers that are missing.
 * CheckForDcModeChange follows the master's DC mode, stamps each transition and stores battery
 * test results when a test ends.
 */
#region

using System;
using System.Collections.Generic;
using ZalmeMex.Devices;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Equipments;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.CanOpen.OdEntries;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Models;
using ZalmeMex.CanOpen.Nodes;

#endregion

namespace ZalmeMex.Devices.CanOpen.Landatra
{
#pragma warning disable 1591
    public partial class ProxyDcSystemCar : EquipmentProxy.ProxyDcSystem
    {
        #region Public methods

        #region Cmd methods

        // ReSharper disable once UnusedMethodReturnValue.Local
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool CmdSaveConfig()
        {
            // Unlike the other commands there is no null check on the master node, so a missing
            // master throws inside the try, the exception is logged and the method returns false.
            try
            {
                // Writing 1 to the save-config entry asks the master node to save its
                // configuration; the result of Write is not looked at, so true only means no
                // exception was thrown.
                MyNodeMcuMaster.CoSaveConfig.Write(1);
                return true;
            }
            catch (Exception ex)
            {
                CompasGlobals.Debug.DebugStringsExceptions.AddException(ex);
                return false;
            }
        }

        // ReSharper disable once UnusedMethodReturnValue.Local
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool WriteAlarmRelayIfPossibleAndNecessary(OdEntUInt anOd, ElementAlarm anEa)
        {
            try
            {
                // With no entry or no alarm there is nothing to compare, and that counts as
                // success.
                if (anEa == null || anOd == null)
                    return true;
                // The alarm's relay number is cast to uint and handed to CheckAndUpdateIfNecessary
                // with the entry; that call's result is returned unchanged.
                return CanOpenNode.CheckAndUpdateIfNecessary((uint)anEa.RelayNumber, anOd);
            }
            catch (Exception ex)
            {
                CompasGlobals.Debug.DebugStringsExceptions.AddException(ex);
            }
            // Reached only after a logged exception, so that path also returns true.
            return true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CmdResetCompas()
        {
            // Like the other reset commands, this does nothing without a master node, so callers
            // get no sign that the command was not sent.
            if (MyNodeMcuMaster == null)
                return;
            MyNodeMcuMaster.CoResetCompas.Write(1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CmdResetBatCurrentIntegration()
        {
            if (MyNodeMcuMaster == null)
                return;
            MyNodeMcuMaster.CoResetBatCurrentIntegration.Write(1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CmdResetLastBatTestState()
        {
            // The local state is reset before the master node is checked, so it is cleared and the
            // old value moved into the previous state even when nothing can be written to the MCU.
            MyPreviousBatteryTestState = MyBatteryTestState;
            MyBatteryTestState = BatteryTestState.NeverTested;

            // The second string's state is reset only when the options support multiple strings;
            // otherwise it is left as it is.
            if (ProxyOptions.SupportMultipleString)
            {
                MyPreviousBatteryTestState2 = MyBatteryTestState2;
                MyBatteryTestState2 = BatteryTestState.NeverTested;
            }


            if (MyNodeMcuMaster == null)
                return;
            MyNodeMcuMaster.CoResetLastBatTestState.Write(1);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CmdSetCounterDig4(uint value)
        {
            if (MyNodeMcuMaster == null)
                return;
            // The value goes to the master's entry as given, with no range check here.
            MyNodeMcuMaster.CoSetCounterDig4.Write(value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CmdCorrectIbatOffset()
        {
            if (MyNodeMcuMaster == null)
                return;
            // Toujours demander le calage à l'index Bat1 car c'est le seul à gérer lorsqu'il s'agit de la Masterino
            MyNodeMcuMaster.CoCorrectIBatOffset.Write(1);


            // Only the MCU3048M6 also zeroes the shunt offset on slaves: slave 0 when there are at
            // least 2 strings and slave 1 when there are at least 3, each only if that slave
            // exists. For example, 3 strings with one slave correct the master and slave 0 only.
            if (McuModel == PellaNors.MCU3048M6)
            {
                // Any exception from the slave writes is swallowed; the master write above has
                // already been done by then.
                try
                {
                    // En cas de double shunt également, pour les MCU 3048 M6, caler aussi la slave
                    if (MyBattery.NumberOfString > 1 && MyNodesMcuSlave.Count >= 1)
                        MyNodesMcuSlave[0].CoCorrectIBatOffset.Write(1);
                    if (MyBattery.NumberOfString > 2 && MyNodesMcuSlave.Count >= 2)
                        MyNodesMcuSlave[1].CoCorrectIBatOffset.Write(1);
                }
                catch
                {
                }
            }
        }

        #endregion

        /// <summary>
        ///     Must be called by the device driver at initialisation and everytime McuModel is updated (therefore possibly not
        ///     on construction)
        ///     If swicthing user->developer, this function will be called after MyDcSystem was loaded with only the
        ///     default configuration (not the user's) correct this (=> Apply DBB history to MyDcSystem configuration)
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void InitConfig()
        {
            // ProxyOptions is set up from the model and the master node before the battery
            // defaults and the model-specific settings below.
            ProxyOptions.Init(McuModel, MyNodeMcuMaster);
            MyBattery.Current = 0;
            MyBattery.Temperature = 25; //Sans sonde on reste à 25 sinon puissance rectif=0
            // At startup the battery LVD is not asked to open but is marked as having to be
            // unlocked.
            MyBattery.MustOpenLvd = false;
            MyBattery.MustUnlockLvd = true;

            // Proxy not ready at first as DBB history not applied. Waiting until ok to know all model options and modify config.


            if (McuModel == PellaNors.MCU1848M6)
            {
                // ManageRemoteWithAnalog is set in most branches but not all; MCU3048M6, the 0948
                // variants, Adio12Mcu, MCU300Vdc and a null model leave it at whatever value it
                // already had.
                TheRectifierModel = RectifierModel.Car1848Tn;
                DcSysModel = DcSystemModel.DcSystem6X1800W;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.MCU1X6)
            {
                // For MCU1X6 the master's CfgValue picks the variant: 1 gives the 24 V rectifier
                // and system models, and any other value gives the 1848 models. The master node is
                // read here without a null check.
                if (MyNodeMcuMaster.CfgValue == 1)
                {
                    TheRectifierModel = RectifierModel.Car24V;
                    DcSysModel = DcSystemModel.DcSystem6X1500W24V;
                }
                else
                {
                    TheRectifierModel = RectifierModel.Car1848Tn;
                    DcSysModel = DcSystemModel.DcSystem6X1800W;
                }
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.MCU3048M6)
            {
                // For this model the master's count of analog rectifier current entries is set to
                // 0; AddMcuSlave does the same on slaves for this model.
                TheRectifierModel = RectifierModel.Car2648Tn;
                DcSysModel = DcSystemModel.DcSystem6X2600W;
                //6X2600W (or else 3048.6.1 is NOK).
                if (MyNodeMcuMaster != null)
                    MyNodeMcuMaster.SetNumberOfAnalogRectifierCurrent(0);
            }
            else if (McuModel == PellaNors.MCU1848M3)
            {
                TheRectifierModel = RectifierModel.Car1848Tn;
                DcSysModel = DcSystemModel.DcSystem3X1800W;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.MCU1X6M3)
            {
                TheRectifierModel = RectifierModel.Car1848Tn;
                DcSysModel = DcSystemModel.DcSystem3X1800W;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.MCU30110M6)
            {
                TheRectifierModel = RectifierModel.Car3Kw110V;
                DcSysModel = DcSystemModel.DcSystem6X3Kw110V;
                // This is the only branch that sets ManageRemoteWithAnalog to false.
                ManageRemoteWithAnalog = false;
            }
            else if (McuModel == PellaNors.MCU3096)
            {
                TheRectifierModel = RectifierModel.Car3Kw96V;
                DcSysModel = DcSystemModel.DcSystem6X3Kw96V;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.MCU0024)
            {
                TheRectifierModel = RectifierModel.Car24V;
                DcSysModel = DcSystemModel.DcSystem6X1500W24V;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.MCU0948M4 || McuModel == PellaNors.MCU0948Dw ||
                     McuModel == PellaNors.MCU0948M4Ng)
            {
                TheRectifierModel = RectifierModel.Car0948Tn;
                DcSysModel = DcSystemModel.DcSystem4X850W;
            }
            else if (McuModel == PellaNors.MCU0548M4)
            {
                TheRectifierModel = RectifierModel.Car0548Tn;
                DcSysModel = DcSystemModel.DcSystem4X500W;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.MCU0348M4 || McuModel == PellaNors.MCU0348M4Ng)
            {
                TheRectifierModel = RectifierModel.Ecor0348Tn;
                DcSysModel = DcSystemModel.DcSystem250W;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.MCU30125)
            {
                // The 125 V system reuses the 110 V rectifier model with its own DC system model.
                TheRectifierModel = RectifierModel.Car3Kw110V;
                DcSysModel = DcSystemModel.DcSystem6X3Kw125V;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.Adio12Mcu)
            {
                TheRectifierModel = RectifierModel.Car1048Tn;
                DcSysModel = DcSystemModel.DcSystem4X850W;
                if (MyNodeMcuMaster != null)
                    MyNodeMcuMaster.SetNumberOfAnalogRectifierCurrent(0);
            }
            else if (McuModel == PellaNors.MCU300Vdc)
            {
                // MCU300Vdc sets no rectifier model. It turns off rescue branch disconnection and
                // keeps the bound equipment when it is absent, besides forcing a time-based
                // battery test.
                DcSysModel = DcSystemModel.DcSystem6X3Kw300V;
                _rescueBranchDisconnectionAllowed = false;
                BindedEqu.AutoRemoveIfAbsent = false;

                // Pour l'instant pour le test de batterie, le MCU 300V ne fonctionne pas en capa donc force en temporel
                DcSysModel.MyConfigTestBat.TestType = BatteryTestType.Time;
            }
            else if (McuModel == null)
            {
                // With no known model the 24 V system is the default, replaced by the 53 V to 120
                // V system when the license has that option.
                DcSysModel = DcSystemModel.DcSystem6X1500W24V;
                if (CompasGlobals.MyLicense.HasOption(Features.License.LicInfo.Beldatia))
                    DcSysModel = DcSystemModel.DcSystem3X1500W53Vto120V;
            }
        }


        #region Alarm methods

        /************** ALARM TEST METHODS ***************/

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool AmbientTemperatureHighAlarm()
        {
            // No issue if all equipments are not bound (no temperature)
            if(_temperatureAmbient <= -50)
            {
                // A reading of -50 or below counts as a missing temperature, which gives no high
                // alarm; AmbientTemperatureSenseError reports that case instead.
                return false;
            }
            // if threshold added, test new val, else test hysteresis
            if(_temperatureAmbient > _temperatureAmbientConfHigh)
            {
                // Above the high threshold the alarm is on whatever its current state.
                return true;
            }
            else
            {
                // Hysteresis = Return if value goes below (OldThreshold - delta). If we change the threshold in compas during the alarm, it can suddenly stop.
                if(Ea21AmbientTemperatureHigh.IsOn && _temperatureAmbient > (_temperatureAmbientConfHigh - _temperatureAmbientConfHysteresis))
                {
                    // While the alarm is already on it stays on down to threshold minus
                    // hysteresis. For example, with a threshold of 40 and a hysteresis of 2 it
                    // turns on at 41 and goes off at 38 or below. Because the old state is read
                    // from Ea21, this check depends on that alarm being updated from this result.
                    return true;
                }
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool AmbientTemperatureLowAlarm()
        {
            // No issue if all equipments are not bound (no temperature)
            if(_temperatureAmbient <= -50)
            {
                // For robustness, we also consider that if temperature <= -50, this is not an alarm, since this is a missing temperature ! Then inrush.
                return false;
            }
            // if threshold added, test new val, else test hysteresis
            if(_temperatureAmbient < _temperatureAmbientConfLow)
            {
                // Mirror of the high alarm: with a low threshold of 0 and a hysteresis of 2 it
                // turns on below 0 and stays on while the temperature is under 2; a missing
                // reading (-50 or below) never raises it.
                return true;
            }
            else
            {
                // Hysteresis = Return if value goes below (OldThreshold + delta). If we change the threshold in compas during the alarm, it can suddenly stop.
                if(Ea22AmbientTemperatureLow.IsOn && _temperatureAmbient < (_temperatureAmbientConfLow + _temperatureAmbientConfHysteresis))
                {
                    return true;
                }
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool AmbientTemperatureSenseError()
        {
            // No issue if all equipments are not bound (no temperature)
            if(_temperatureAmbient <= -50)
            {
                // True exactly in the missing-reading case that both ambient temperature alarms
                // skip, so when this is on neither of those alarms is on.
                return true;
            }
            else
            {
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HumidityRelAlarm()
        {
            // Humidity has no missing-value guard and uses a fixed band of 2 rather than the
            // temperature hysteresis setting. The high side is checked first, then the low side.
            if(_humidity > _maxHumidity)
            {
                return true;
            }

            // Hysteresis Not exactly, cause hysteresis is proportional for temperatures.
            if(Ea24HumidityOutOfRange.IsOn && _humidity > (_maxHumidity - 2))
            {
                return true;
            }

            if(_humidity < _minHumidity)
            {
                return true;
            }

            // Likewise, with a minimum of 20 an active alarm stays on below 22; both sides share
            // one alarm, Ea24.
            if(Ea24HumidityOutOfRange.IsOn && _humidity < (_minHumidity + 2))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region WebserviceAccess Methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetLvdNodeIdString()
        {
            // Returns the ids joined by commas with no spaces, for example [121, 123] gives
            // "121,123"; an empty list gives an empty string.
            string retString = "";
            for(int i = 0; i < _electronicNodeIdList.Count; i++)
            {
                if(i > 0)
                {
                    retString += ",";
                }
                retString += _electronicNodeIdList[i].ToString(StringMgr.TheCultureInfo);
            }
            return retString;
        }

        // Calls to this function are to be synchronized (Possible collision with Browser thread)
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SetValueCode SetLvdNodeIdString(string nodeString)
        {
            // A null or empty string clears the list and counts as a valid setting.
            if(string.IsNullOrEmpty(nodeString))
            {
                _electronicNodeIdList.Clear();
                return SetValueCode.Ok;
            }

            string[] nodeIdStringArray = nodeString.Split(',');
            List<uint> newNodeIdList = new List<uint>();
            for(int i = 0; i < nodeIdStringArray.Length; i++)
            {
                uint thisNodeId = 0;
                // Each comma-separated item must parse and pass the bounds 121 and 124; duplicates
                // are kept.
                if(SomeFunctions.TryParseAndWriteUInt(nodeIdStringArray[i], ref thisNodeId, 121, 124))
                {
                    newNodeIdList.Add(thisNodeId);
                }
                else
                {
                    // One bad item rejects the whole string; the current list is untouched because
                    // it is replaced only after every item has parsed.
                    return SetValueCode.BadArgument;
                }
            }

            // The new list is sorted and then swapped in as a whole, so the getter above lists ids
            // in ascending order unless ManageElectronicLvdDevice has appended one since.
            newNodeIdList.Sort();
            _electronicNodeIdList = newNodeIdList;
            return SetValueCode.Ok;
        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddMcuSlave(NodeMcu nodeSlave)
        {
            // The slave is linked to the DC system, appended to the slave list and flagged as a
            // slave before its tables are added, because the table number comes from the new list
            // count.
            nodeSlave.EquipmentSimpleLink = MyDcSystem;
            MyNodesMcuSlave.Add(nodeSlave);
            nodeSlave.IsAssignedAsSlave = true;

            // The table number is the slave count plus 1 after the append, so the first slave gets
            // 2 and the second gets 3.
            AddMcuSlaveDataTable((uint)MyNodesMcuSlave.Count + 1);
            AddMcuSlaveConfigTable((uint)MyNodesMcuSlave.Count + 1);
            AddMcuSlaveDescriptionTable((uint)MyNodesMcuSlave.Count + 1);

            #region Set to 0 SlaveMcu Analog entries, as they are always enabled.

            // For these three models the slave's count of analog rectifier current entries is set
            // to 0, as InitConfig does on the master for MCU3048M6.
            if (McuModel == PellaNors.MCU30110M6 || McuModel == PellaNors.MCU3096 || McuModel == PellaNors.MCU3048M6)
            {
                nodeSlave.SetNumberOfAnalogRectifierCurrent(0);
            }
            #endregion


            // dynamically add nb of rect when slave is set in config (to update the CanRectRack "Total Rectifier count")
            uint newLastNodeId = MyDcSystem.FirstRectNodeId - 1 + NumberRectMaxByRack * (uint)(1 + MyNodesMcuSlave.Count);
            // The last rectifier node id can only grow here; a smaller computed value never lowers
            // it.
            if (MyDcSystem.LastRectNodeId < newLastNodeId)
            {
                // type focl will be set elsewhere
                MyDcSystem.LastRectNodeId = newLastNodeId;
            }
        }

        #region Update Methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RectifierWithIdMustBeRemoteOff(uint rectId)
        {
            // Forcing of OFF to Remote Supervision replaces Forcing of OFF in latest versions
            if(_smartRectOn)
            {
                // When smart rectifier mode is on, the automatic-off list decides; otherwise the
                // list of rectifiers forced off under a condition decides.
                return ListAutomaticRectifierOffId.Contains(rectId);
            }
            else
            {
                return ListForcedOffRectifierWithCondition.Contains(rectId);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SendHeartBeats()
        {
            // Heartbeats are sent only in MCU mode; the master's Write result is not checked.
            if (!ProxyOptions.ModeWithMcu)
                return;

            MyNodeMcuMaster.CoHeartbeatCompas.Write(1);

            //Always send HeartBeat even if not AutomaticManagement, else MasteRino will think that it is unplugged and will open Battery LVDs.
            bool canOpenIsOk;

            foreach (NodeMcu mcuSlave in MyNodesMcuSlave)
            {
                // A failed slave heartbeat is logged and the loop goes on to the next slave.
                canOpenIsOk = mcuSlave.CoHeartbeatCompas.Write(1);
                if (canOpenIsOk == false)
                    CompasGlobals.Debug.DebugStrings.AddString("Cannot send MCU slave heartbeat");
            }
        }

        // For the moment only one config settable for all of the rectifiers
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UpdateRectifierPresence()
        {
            // This first pass only updates the rescue branch flag of each CAR proxy when rescue
            // branches are supported; a rectifier whose proxy is not a CAR proxy is logged and
            // skipped.
            foreach (Rectifier rect in DicoOfRectifiers.Values)
            {
                ProxyRectifierCar cProxy = rect.Proxy as ProxyRectifierCar;
                if (cProxy == null)
                    CompasGlobals.Debug.DebugStringsExceptions.AddString("ERROR - Proxy of CAR is null");
                else
                {
                    if (ProxyOptions.SupportRescueBranch)
                        cProxy.DeclaredAsRescueBranch = this.ListRectifierRescueBranchDeclared.Contains(rect.Id);
                }
            }

            // One rack for the master plus one for each slave.
            _numberOfRackWithMcu = (uint)(1 + MyNodesMcuSlave.Count);

            if(ProxyOptions.ModeFullCan)
            {
                // In full-CAN mode the maximum is the inclusive node id range, for example first 1
                // and last 12 give 12; otherwise it is racks times rectifiers per rack.
                _numberRectMaxTotal = MyDcSystem.LastRectNodeId - MyDcSystem.FirstRectNodeId + 1;
            }
            else
            {
                _numberRectMaxTotal = _numberOfRackWithMcu * NumberRectMaxByRack;
            }

            foreach (uint rectId in DicoOfRectifiers.Keys)
            {
                //Equ->Elt->Nm.  No ProxyEquipment here as CAR/DMM rectifiers are not Equipment-Class, but ElementsControlled instead

                ProxyRectifierCar proxyRectCur = DicoOfRectifiers[rectId].Proxy as ProxyRectifierCar;
                // Rectifiers without a CAR proxy are logged and skipped, so their presence is not
                // updated.
                if (proxyRectCur == null)
                    CompasGlobals.Debug.DebugStringsExceptions.AddString("ERROR - Proxy of CAR is null");
                else
                {
                    // The rack number is zero-based and the index within the rack is one-based.
                    // With 6 per rack, id 8 gives rack (8 - 1) / 6 = 1 and index 8 - 6 = 2, while
                    // id 6 gives rack 0 and index 6. If the per-rack count is 0, the rack stays 1
                    // and the index equals the id.
                    int rackNumber = 1;
                    if (NumberRectMaxByRack != 0)
                    {
                        rackNumber = (int)((rectId - 1) / NumberRectMaxByRack);
                    }

                    int dataIndexInRack = (int)rectId - (int)(NumberRectMaxByRack * rackNumber);

                    // Rack 0 is the master and rack n is slave n - 1; a rack with no slave gives
                    // no MCU node, so the rectifier falls to the CAN path below.
                    NodeMcu mcuNode = MyNodeMcuMaster;
                    if (rackNumber > 0)
                    {
                        if (MyNodesMcuSlave.Count >= rackNumber)
                        {
                            mcuNode = MyNodesMcuSlave[rackNumber - 1];
                        }
                        else
                        {
                            mcuNode = null;
                        }
                    }

                    // The CAN-status path is used when no MCU node serves the rack and always for
                    // Adio12Mcu and MCU300Vdc.
                    if (mcuNode == null ||
                        McuModel == PellaNors.Adio12Mcu ||
                        McuModel == PellaNors.MCU300Vdc //Read in CAN od53c_TypeOfElectronic
                    ) //Fulcan rectifier
                    {
                        // When CAN is not OK, a declared rectifier (normal or rescue branch) keeps
                        // its current Present value, and an undeclared one is marked absent.
                        if (!proxyRectCur.CanIsOk)
                        {
                            if (ListRectifierDeclared.Contains(rectId) ||
                                ListRectifierRescueBranchDeclared.Contains(rectId))
                            {
                                continue;
                            }
                            DicoOfRectifiers[rectId].Present = false;
                            continue;
                        }
                        DicoOfRectifiers[rectId].Present = true;
                    }
                    else //The MCU is connected
                    {
                        // When the MCU reports no rectifier at this index, it is marked absent and
                        // its analog fields keep their last values.
                        if (!mcuNode.RectIsPresent(dataIndexInRack))
                        {
                            DicoOfRectifiers[rectId].Present = false;
                            continue;
                        }
                        if (mcuNode.RectIsPresent(dataIndexInRack))
                        {
                            DicoOfRectifiers[rectId].Present = true;
                        }


                        // The MCU's data for this index is copied into the proxy only when the
                        // rectifier is present.
                        proxyRectCur.AnalogDcFail = mcuNode.RectIsDcFail(dataIndexInRack);
                        proxyRectCur.AnalogPresent = mcuNode.RectIsPresent(dataIndexInRack);
                        proxyRectCur.AnalogOvt = mcuNode.RectIsOvt(dataIndexInRack);
                        proxyRectCur.AnalogRemoteoff = mcuNode.RectIsRemoteOff(dataIndexInRack);
                        proxyRectCur.AnalogAcFail = mcuNode.RectIsAcFail(dataIndexInRack);
                        proxyRectCur.AnalogCurrent = mcuNode.RectOutputCurrent(dataIndexInRack);
                    }
                }
            }

            //Create new elecontrolled and add them in DcSys

            if (ProxyOptions.ModeWithMcu)
            {
                // The creation pass goes over every slot of every MCU rack, ids 1 to per-rack
                // count times racks, and only creates rectifiers not yet in the dictionary.
                for (uint i = 1; i <= NumberRectMaxByRack * _numberOfRackWithMcu; i++)
                {
                    if (i > NumberRectMaxByRack)
                    {
                        // For slots past the first rack, rack and index are worked out as above;
                        // with 6 per rack, id 7 gives rack 1 and index 1, read from slave 0.
                        uint rack = (i - 1) / NumberRectMaxByRack; //(i-1) pour compter à partir de 0
                        uint index = i - NumberRectMaxByRack * rack;
                        if (MyNodesMcuSlave[(int)rack - 1] != null &&
                            MyNodesMcuSlave[(int)rack - 1].RectIsPresent((int)index) &&
                            !DicoOfRectifiers.ContainsKey(i))
                        {
                            Rectifier rectifier = Rectifier.CreateOrGetFromDeviceInventory(CompasGlobals, MyDcSystem, i);
                            ProxyRectifierCar.BindWithRectifier(rectifier);
                        }
                    }
                    else
                    {
                        // Slots in the first rack are read from the master using the id itself as
                        // the index.
                        if (MyNodeMcuMaster.RectIsPresent((int)i) && !DicoOfRectifiers.ContainsKey(i))
                        {
                            Rectifier rectifier = Rectifier.CreateOrGetFromDeviceInventory(CompasGlobals, MyDcSystem, i);
                            ProxyRectifierCar.BindWithRectifier(rectifier);
                        }
                    }
                }
            }

            if (ProxyOptions.ModeFullCan)
            {
                // Offsets run from 0 to last minus first node id, and the rectifier id is offset +
                // 1, so ids start at 1 whatever the first node id is.
                for (uint i = 0; i <= MyDcSystem.LastRectNodeId - MyDcSystem.FirstRectNodeId; i++)
                {
                    //The lastest version of the Web-Tool does not create by itself, the rectifiers should already exist in dico when updating users' CAN config.
                    if (!DicoOfRectifiers.ContainsKey(i + 1))
                    {
                        // In full-CAN mode only ids declared as normal or rescue branch rectifiers
                        // are created; presence on the bus alone does not create one here.
                        if (ListRectifierDeclared.Contains(i + 1) || ListRectifierRescueBranchDeclared.Contains(i + 1))
                        {
                            //Compas will always create rectifier with ID present in ListRectifierDeclared (when exists on CAN-RE-OK to follow)
                            Rectifier rectifier = Rectifier.CreateOrGetFromDeviceInventory(CompasGlobals, MyDcSystem, i + 1);
                            ProxyRectifierCar.BindWithRectifier(rectifier);
                        }
                        // Else if Rectifier not declared by Web-Tool UserConfig it should not Exist in the list and should not be created (unless it is force-created by a restored csv configuration)
                    }
                }
            }
        }

        #endregion

        #region Init Methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ManageElectronicLvdDevice(NodeLvd nodeLvd)
        {
            // Without MCU mode the LVD node is not taken, and false tells the caller it was not
            // managed here.
            if (!ProxyOptions.ModeWithMcu)
                return false; // Not sure to manage with mcu here, Image are nowhere related to any MCU so its a bit strange from the programming point of view
            // Only the node whose id is 120 plus the DC system id is accepted; DC system 1 takes
            // node 121, within the 121 to 124 bounds used by SetLvdNodeIdString.
            if (nodeLvd.InfoCo.NodeId != 120 + MyDcSystem.Id) //Original lvd always set on Id=Us.
                return false;
            // The id is added only once and appended without sorting.
            if (!_electronicNodeIdList.Contains((uint)nodeLvd.InfoCo.NodeId))
            {
                _electronicNodeIdList.Add((uint)nodeLvd.InfoCo.NodeId);
            }
            //Because we can only have one Lvd,
            //Maybe we should do this management in the ProxyCar// well, simple now since MasterMCU is in the same package than lvd, both driven by the RDA820.
            if (_linkableElectronicLvd != null)
            {
                // Any earlier linked LVD is unlinked first, so only one electronic LVD stays
                // linked to the equipment.
                _linkableElectronicLvd.UnlinkWithEquipment(false);
            }
            MyNodeLvd = nodeLvd;
            MyNodeLvd.EquipmentSimpleLink = BindedEqu;

            _linkableElectronicLvd = new LinkableElectronicLvd(MyNodeLvd);
            // The new LVD wrapper is initialised and its collection linked to the bound equipment,
            // and true reports that the node is now managed.
            _linkableElectronicLvd.InitAndGetCollection(null, 30, 0, 0, 0, 0, 0).LinkWithEquipment(BindedEqu);
            return true;
        }

        #endregion

        #endregion

        #region Private methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckForDcModeChange()
        {
            DCMode newMode;
            if (ProxyOptions.ModeWithMcu)
            {
                // In MCU mode the mode comes from the master's DC mode entry cast to DCMode;
                // without MCU mode it is always Float.
                newMode = (DCMode)MyNodeMcuMaster.CodcMode.Value;

                // For MCU300Vdc a Float mode reported while the mains failure alarm is on is
                // treated as ACFailure.
                if (McuModel == PellaNors.MCU300Vdc) //Anomalie #9781
                {
                    //210812 -  TEMPORARY TIME SAVING : NO CODEV IN MCU300V -> BATTERY SYSTEM_KO (type ac failure 150) MEANS BATTERY DEFFECTIVE
                    if (newMode == DCMode.Float && Ea06MainsFailure.IsOn)
                    {
                        newMode = DCMode.ACFailure;
                    }
                }
            }
            else
            {
                newMode = DCMode.Float;
            }

            // Everything below in this block runs only on a transition, so a mode that stays the
            // same adds no timestamp, record or event.
            if (newMode != MyDcMode)
            {
                TickstampLastModeChange = TimeMgr.CachedTickCount;
                TimeLastModeChange = TimeMgr.CachedNow;

                // Leaving ACFailure stamps the end of the mains failure, and entering it stamps
                // the start.
                if (MyDcMode == DCMode.ACFailure)
                {
                    TickstampLastMainsFailEnd = TimeMgr.CachedTickCount;
                }

                if (newMode == DCMode.ACFailure)
                {
                    TickstampLastMainsFailStart = TimeMgr.CachedTickCount;
                }

                #region Get Batttery discharged capacity

                // Entering a battery test stores its start time and keeps the state of the string
                // being tested as the previous state: string 1 for no option or Bat1, and string 2
                // only for Bat2 with two strings on two LVDs and one shunt.
                if (newMode == DCMode.BatteryTest)
                {
                    // Start from the cached "now" which is being updated at the start of each polling cycle
                    BatteryTestStartTime = TimeMgr.CachedNow;


                    //Changed 210929
                    if (_lastBatTestOptions == BatTestOptions.None || _lastBatTestOptions == BatTestOptions.Bat1)
                    {    
                        MyPreviousBatteryTestState = MyBatteryTestState;
                    }
                    else if (ProxyOptions.McuManage2BatteryStringWith2LvdsAndOneShunt && _lastBatTestOptions == BatTestOptions.Bat2)
                    {
                        MyPreviousBatteryTestState2 = MyBatteryTestState2;
                    }
                }
                else if (MyDcMode == DCMode.BatteryTest)
                {
                    // Leaving a battery test, whatever the new mode, raises the just-exited flag
                    // and has the master's battery test state entry refreshed sooner.
                    _hasJustExitedBattTestMode = true;

                    if (MyNodeMcuMaster != null)
                    {
                        MyNodeMcuMaster.CoBatteryTestState.AskRefreshSoonerAndInvalidate();

                        #region Init according to last battery test

                        if (McuModel == PellaNors.MCU300Vdc)
                        {
                            // For MCU300Vdc the battery info entry is reset to 0 and copied to the
                            // battery custom status, and both battery disconnection alarms are
                            // forced off with a delay clear counter of 100.
                            MyNodeMcuMaster.CalnoraOd.OdBattInfo.Value = 0;
                            MyBattery.BatteryCustomStatus.Value = MyNodeMcuMaster.CalnoraOd.OdBattInfo.Value;
                            Ea41Batt1Disc.DelayClearCounter = 100;
                            MyDcSystem.ForceAlarmState(false, Ea41Batt1Disc);
                            Ea42Batt2Disc.DelayClearCounter = 100;
                            MyDcSystem.ForceAlarmState(false, Ea42Batt2Disc);
                        }

                        #endregion
                    }

                    // Write in battery test history
                    try
                    {
                        // The discharge record is built from the battery current, bus voltage and
                        // battery temperature data records from the test start time on.
                        ElementBatteryDischargingRecord record = new ElementBatteryDischargingRecord(EdBatteryCurrent.TheElementDataRecord, EdBusVoltage.TheElementDataRecord, EdTempBat.TheElementDataRecord, BatteryTestStartTime);

                        // The last test results move to the previous ones before being
                        // overwritten, so one older test is kept.
                        PreviousBatTestDischargedCapacity.Value = LastBatTestDischargedCapacity.Value;
                        PreviousBatTestDischargedCapacityAh.Value = LastBatTestDischargedCapacityAh.Value;
                        PreviousBatTestFinalVoltage.Value = LastBatTestFinalVoltage.Value;
                        PreviousBatteryTestDuration.Value = LastBatteryTestDuration.Value;

                        LastBatTestDischargedCapacityAh.Value = record.GetDischargedAh();
                        // The discharged share is a percentage of the configured capacity: 50 Ah
                        // taken from a 200 Ah battery gives 50 * 100 / 200 = 25.
                        LastBatTestDischargedCapacity.Value = LastBatTestDischargedCapacityAh.Value * 100 / DcSysModel.MyConfigBattery.Capacity;


                        //Don't use InclusiveMin which is now - 65 sec.
                        DateAvMinMax thesedates = EdBusVoltage.TheElementDataRecord.LastSeconds.GetDateMinMaxAv(TimeMgr.CachedNow, 60);
                        // The final voltage is the lower of the record's final voltage and the
                        // minimum that the bus voltage's recent-seconds buffer gives for 60 back
                        // from the cached now.
                        LastBatTestFinalVoltage.Value = Math.Min(record.GetFinalVoltage(), thesedates.Min);

                        EdBattTestFinalVoltage.ForceStateRewrite = true;
                        // The test duration is the minutes from the stored start time to the
                        // cached now.
                        LastBatteryTestDuration.Value = Convert.ToSingle((Features.Time.TimeMgr.CachedNow - BatteryTestStartTime).TotalMinutes);
                        EdLastBatteryTestTime.ForceStateRewrite = true;

                        record.SaveAsCsv(MyDcSystem.Id, BindedEqu.CompasMonitoringGlobals);
                    }
                    catch (Exception ex)
                    {
                        // Any failure while writing the history is logged, and the mode change
                        // below still takes place.
                        CompasGlobals.Debug.DebugStringsExceptions.AddException(ex);
                    }
                }
                #endregion

                // The new mode is stored before the event is added, so the event text gives the
                // new mode.
                MyDcMode = newMode;

                MyDcSystem.AddEvent(new ElementEvent(0, new StrPtrEventName(CStr.CStrDcSys.DCModeChanged, SomeEnum.DCModeToString(MyDcMode)), CStr.CStrGeneral.System, null, SomeEnum.SeverityType.None, SomeEnum.EventType.Information));
            }

            // CHANGEMENT DE MODE TOOLS 3190
            if (ProxyOptions.McuSupportNiMh)
            {
                // The NiMh battery mode is read on every call, whether or not the DC mode changed,
                // and only when the master and its NiMh entries exist.
                if (MyNodeMcuMaster == null)
                    return;
                if (MyNodeMcuMaster.NiMhOd == null)
                    return;
                _myNimhBatMode = (NiMhBatMode)MyNodeMcuMaster.NiMhOd.OdBatMode.Value;
            }
        }

        //For debugging purposes, TableData and TableConfig have different indexes (+ N in config table to all TableConfig indexes.)
        // With next 3 functions, it is written in the DataId table
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ExtraInfos(List<uint> list)
        {
            // Ids not found in TableData are skipped, so ids [3, 99] with 99 absent give only
            // "[DA3=value]", and an empty list gives an empty string.
            string retString = "";
            foreach (uint i in list)
            {
                if (TableData.Contains(i))
                {
                    if (retString != "")
                    {
                        retString += ",";
                    }
                    retString += ExtraInfo(TableData[i] as ElementData);
                }
            }
            return retString;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string ExtraInfo(ElementData ed)
        {
            // Each entry has the form [DA<id>=<value string>].
            return "[DA" + ed.Id + "=" + ed.ValueString + "]";
        }

        #endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private float GetTotalBatteryCapacity()
        {
            // The total is the configured battery capacity of the DC system model, the same value
            // used for the discharged percentage above.
            return DcSysModel.MyConfigBattery.Capacity;
        }
    }
#pragma warning restore 1591
}
