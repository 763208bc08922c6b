/*
 * Connects a CANopen T2S node and its inverter modules to the generic inverter-system and inverter
 * equipment objects. ProxyInverterSystemT2S fills the bound equipment's description, alarm, data,
 * config and control tables from the node. It also exposes DC, AC output and AC input groups built
 * from node arrays. Its RefreshSlow tracks node availability, runs a load/save configuration state
 * machine one step per call, adds inverters for present modules or marks them absent, and counts
 * inverters in alarm. Each module found is wrapped by a ProxyInverterT2S, which fills that
 * inverter's tables from the module object; the load and save controls only queue a request that
 * later refreshes carry out.
 */
using ZalmeMex.Abstractions;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Strings;
using System;
using System.Collections.Generic;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.Devices.CanOpen.Gardera
{
    //____________________________________________________________________________________
    //____________________________________________________________________________________
    /// <summary>
    ///             <projdictLiveInfo><subindex><id>52</id><parent>0x4203</parent></subindex></projdictLiveInfo>
    /// </summary>
    public class ProxyInverterSystemT2S : ProxyInverterSystem, ISysProxy, IInverterSystem, ISystem, IDcInputGroups, IAcOutputGroups, IAcInputGroups
    {
        /// <summary>
        /// Node whose object dictionary feeds every table and group of this proxy; RefreshSlow
        /// tolerates it being null, but the other members dereference it directly.
        /// </summary>
        public NodeT2S                                      MyNodeT2S;
        /// <summary>
        /// Starts at NeedConfigLoad, so the first refresh with the node available begins loading
        /// the configuration; reload and save requests are refused until that load ends.
        /// </summary>
        private StateOfConfig                       _stateConfig;


        /// <summary>
        /// MyNodeT2S is assigned before InitTableAll is called; the Init* overrides below
        /// dereference it.
        /// </summary>
        private ProxyInverterSystemT2S(InverterSystem invs, NodeT2S node):base(invs)
        {
            _stateConfig = StateOfConfig.NeedConfigLoad;
            this.MyNodeT2S = node;
            node.EquipmentSimpleLink = this.BindedEqu;

            this.BindedEqu.InitTableAll();
        }

        /// <summary>
        /// The constructor is private, so this is the only way to create the proxy.
        /// </summary>
        public static ProxyInverterSystemT2S BindWithInverterSystem(InverterSystem invs, NodeT2S node)
        {
            return new ProxyInverterSystemT2S(invs, node);
        }

        public override void InitTableDescription()
        {
            this.BindedEqu.TableDescription.Clear();
            this.BindedEqu.AddStandardEquipmentDescriptionReference(1, 2, "CE+T");
            this.MyNodeT2S.AddToDescriptionTable(this.BindedEqu);
        }
        /// <summary>
        /// The node's own alarm entries go in first, then the two module-failure alarm bindings.
        /// </summary>
        public override void InitTableAlarm()
        {
            this.BindedEqu.TableAlarm.Clear();
            this.MyNodeT2S.AddToAlarmTable(this.BindedEqu);

            BindAl01OneModuleFailure();
            BindAl02MoreThanOneModuleFailure();

        }
        public override void InitTableData()
        {
            this.BindedEqu.TableData.Clear();
            this.MyNodeT2S.AddToDataTable(this.BindedEqu);
        }
        public override void InitTableConfig()
        {
            this.BindedEqu.TableConfig.Clear();
            this.MyNodeT2S.AddToConfigTable(this.BindedEqu, 1);
        }
        public override void InitTableControl()
        {
            this.BindedEqu.TableControl.Clear();
            // Controls 1 and 2 only queue a load or save for RefreshSlow and return
            // CommandCanceled when the state machine is not idle; controls 11 and 12 act on the
            // node immediately.
            BindedEqu.ElementControl(1, CStrGeneric.LoadConfigurationFromGateway, CStrGeneric.InverterSystem, NodeT2S.StrT2S, ControlConfigReload, "This control will reload the configuration of the T2S inside the Configuration Element of the Inverter System. It returns 'command canceled' if all the information is not yet read");
            BindedEqu.ElementControl(2, CStrGeneric.SaveConfigurationToGateway, CStrGeneric.InverterSystem, NodeT2S.StrT2S, ControlConfigSave, "Save Configuration To T2S");
            BindedEqu.ElementControl(11, CStrGeneric.TurnAllConvertersOff, CStrGeneric.InverterSystem, null, ControlTurnOffAllModules, "Turn All Modules Off");
            BindedEqu.ElementControl(12, CStrGeneric.TurnAllConvertersOn, CStrGeneric.InverterSystem, null, ControlTurnOnAllModules, "Turn All Modules On");
            BindedEqu.AddStandardEquipmentControl();
        }

        /// <summary>
        /// Modules are indexed from 0 in the node arrays but keyed from 1 in DicoInverter and in
        /// the created inverter, e.g. presence entry 2 maps to inverter key 3.
        /// </summary>
        public void RefreshListofInverterModule()
        {
            // Never reset, so once the count passes 60 the startup wait is over for good.
            _delayBeforeAddInverter++;

            // parcours des modules
            for (uint index = 0; index < MyNodeT2S.T2SModule.Length; index++)
            {
                // Entries that are not yet valid are skipped entirely: no inverter is added and
                // none is marked absent.
                if( MyNodeT2S.OdLiveModule0XbPresent[index].Valid )
                {
                    // Values other than 1 and 0 leave the inverter untouched.
                    if (MyNodeT2S.OdLiveModule0XbPresent[index].Value == 1)
                    {
                        // With one call per second refresh, the 61st call is the first that may
                        // add inverters; emulation mode skips the wait.
                        if (_delayBeforeAddInverter > 60 || PlatformMgr.IsEmulationMode)    // 1 min we wait
                        {

                            if (!MyInverterSystem.DicoInverter.ContainsKey(index + 1))  // Add a module
                            {
                                // A new T2SInverterModule is stored in the node array at the same
                                // index and bound to the inverter through its own proxy.
                                Inverter invAdded = Inverter.CreateOrGetFromDeviceInventory(this.CompasGlobals, MyInverterSystem, index+1,0);

                                MyNodeT2S.T2SModule[index] = new T2SInverterModule(MyNodeT2S,(ushort) (index+1));
                                ProxyInverterT2S.BindWithInverter(invAdded, MyNodeT2S.T2SModule[index]);
                            }
                            else
                            {
                                // An inverter that reappears after being marked absent is only
                                // flagged present again.
                                MyInverterSystem.DicoInverter[(index + 1)].Present = true;
                            }
                        }
                    }
                    else if (MyNodeT2S.OdLiveModule0XbPresent[index].Value == 0)
                    {
                        if (MyInverterSystem.DicoInverter.ContainsKey(index + 1)) // This module is no longuer present
                        {
                            // Maybe we should delete it but, removing it make it disapear for all other the configuration files 

                            MyInverterSystem.DicoInverter[(index + 1)].Present = false;  // so we prefer to just mark it as absent.
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Accepted only when idle; while a load or save is pending or running it returns false and
        /// the state is unchanged.
        /// </summary>
        public bool AskConfigReload()
        {
            if (_stateConfig == StateOfConfig.NothingToDo)
            {
                _stateConfig = StateOfConfig.NeedConfigLoad;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same rule as AskConfigReload: a save cannot be queued over a running load or save.
        /// </summary>
        public bool AskConfigSave()
        {
            if (_stateConfig == StateOfConfig.NothingToDo)
            {
                _stateConfig = StateOfConfig.NeedSavingConfiguration;
                return true;
            }

            return false;
        }


        /// <summary>
        /// Counts calls to RefreshListofInverterModule, which happen only while the node is
        /// available.
        /// </summary>
        private UInt32 _delayBeforeAddInverter;
        /// <summary>
        /// Counts refreshes made while the node is unavailable, to space out heartbeat refresh
        /// requests.
        /// </summary>
        private UInt32 _timerForForceRefresh;
        // Période de rafraichissement = 1 seconde
        public override void RefreshSlow()
        {
            // Check if the device is present 
            if(MyNodeT2S==null || !MyNodeT2S.IsAvailable)
            {
                // With no usable node the system is marked absent and the rest of the refresh is
                // skipped.
                MyInverterSystem.Present = false;

                // force to refresh if need time to time (about every minute)
                _timerForForceRefresh++;
                // Fires on the 61st counted call; the counter is not reset when the node comes
                // back, so the count carries over between outages.
                if (_timerForForceRefresh > 60)
                {

                    // Only the heartbeat entry is asked to refresh; a null node just resets the
                    // timer.
                    if(MyNodeT2S != null)  // sometime _comMgr.RemoteNodeList.Count == 0 &&  MyNodeT2S == null
                        MyNodeT2S.TheObjDictStdDeviceEntry.OdHeartBeat.AskRefresh();

                    _timerForForceRefresh = 0;
                }
                return;
            }
            else
            {
                MyInverterSystem.Present = true;
            }

            // Check and update all data from the T2s. If some were old they have been automatically updated with a synchrone read
            CanOpenNode.CheckAndUpdateIfNecessary(MyNodeT2S.HeartbeatBugWorkaroundIsActive ? 0u /*Heartbeat workaround*/ : 65000u, MyNodeT2S.TheObjDictStdDeviceEntry.OdHeartBeat);

            #region Configuration There can be only one call by refresh I don't want to mix loading and saving ...
            //%%%%%%%%%%%%%%%%%%%%%%%%  Configuration %%%%%%%%%%%%%%%%%%%%%%%%

            if (_stateConfig == StateOfConfig.NeedConfigLoad)
            {
                // The checks below are separate ifs, so the state moves to
                // LoadingConfigurationFromT2S and the same call already attempts the load.
                BindedEqu.AddEvent(ElementEvent.NewInformation(CStrInverter.LoadingConfigurationfromT2SChangesNotAllowed, CStrGeneric.Controller, CStrSite.Save, SomeEnum.SeverityType.None));
                _stateConfig = StateOfConfig.LoadingConfigurationFromT2S;
            }

            // LoadT2SConfiguration is retried on every refresh until it returns true; only then
            // does the state go back to idle. That return to idle happens after the save checks'
            // state has been set, so a load and a save never run in the same call.
            if (_stateConfig == StateOfConfig.LoadingConfigurationFromT2S)
                if (MyNodeT2S.LoadT2SConfiguration())
                {
                    BindedEqu.AddEvent(ElementEvent.NewInformation(CStrInverter.T2SConfigurationLoadedChangesNowAllowed, CStrGeneric.Controller, CStrSite.Save, SomeEnum.SeverityType.None));
                    _stateConfig = StateOfConfig.NothingToDo;
                }


            if (_stateConfig == StateOfConfig.NeedSavingConfiguration)
            {
                // As with loading, the event is raised once and the same call goes on to the first
                // save attempt.
                BindedEqu.AddEvent(ElementEvent.NewInformation(CStrInverter.SavingConfigurationToT2S, CStrGeneric.Controller, CStrSite.Save, SomeEnum.SeverityType.None));
                _stateConfig = StateOfConfig.SavingConfigurationToT2S;
            }

            if (_stateConfig == StateOfConfig.SavingConfigurationToT2S)
            {
                // A result of NothingToDo keeps the state in SavingConfigurationToT2S for the next
                // refresh; any other result ends the save. ConfigSaved raises the success event
                // and every other value raises the invalid-configuration event.
                NodeT2S.SaveToT2SState tt = MyNodeT2S.SaveConfigToGarderaSystem();
                if (tt != NodeT2S.SaveToT2SState.NothingToDo)
                {
                    _stateConfig = StateOfConfig.NothingToDo;

                    if (tt == NodeT2S.SaveToT2SState.ConfigSaved)
                    {
                        BindedEqu.AddEvent(ElementEvent.NewInformation(CStrInverter.ConfigurationSavedToT2S, CStrGeneric.Controller, CStrSite.Save, SomeEnum.SeverityType.None));
                    }
                    else // InvalidConfiguration /* All other value : InvalidCommunication */
                    {
                        BindedEqu.AddEvent(ElementEvent.NewInformation(CStrInverter.ConfigurationInvalidNotAcceptedByT2S, CStrGeneric.Controller, CStrSite.Save, SomeEnum.SeverityType.None));
                    }

                    _stateConfig = StateOfConfig.NothingToDo;
                }
            }
            #endregion

            // Module list, node alarms and disabled entries are refreshed only after the
            // configuration step and only while the node is available.
            RefreshListofInverterModule();
            MyNodeT2S.RefreshAlarmsLists();
            MyNodeT2S.RefreshDisabledEntries();

            // Recounted from zero on every call; inverters marked absent stay in DicoInverter and
            // still count if their Status is Alarms.
            UInt32 nbrModuleInAlarmLastTime = 0;  // needed to update the NumberInverterInAlarm
            foreach (UInt32 indexInvLocal in MyInverterSystem.DicoInverter.Keys)
            {
                if (MyInverterSystem.DicoInverter[indexInvLocal].Status==SomeEnum.Status.Alarms)
                    nbrModuleInAlarmLastTime++;
            }
            NumberInverterInAlarm = nbrModuleInAlarmLastTime;
        }

        /// <summary>
        /// A new list holding only the node's first DC group is built on every get.
        /// </summary>
        public List<IDcInputGroup> DcInputs
        {
            get
            {
                return new List<IDcInputGroup> { MyNodeT2S.T2SdcGroup[0] };
            }
        }
        public IAcOutputGroup AcOutputGlobal
        {
            get
            {
                // No global AC output group is exposed; only the per-phase groups below.
                return null;
            }
        }
        public List<IAcOutputGroup> AcOutputs
        {
            get
            {
                // Built from the node's output phase info on every get.
                return AcOutputGroup.GetGenericList<T2SLivePhase>(MyNodeT2S.T2SOutputPhaseInfo, 1);
            }
        }

        public EWiringTopology AcOutputsWiring
        {
            get { return EWiringTopology.Undefined; }
        }

        // ok that's all folks for Ac inputs of the T2S coming from CE.CLIQ. 
        // Of course MppT has inputs connected to the panels, but 
        // it's not related to the physical AC grid of the PCS. 
        public IEntryEnum<EAcSourceType> AcInputSourceType
        {
            // Both AC source properties return null, so callers must handle a missing source type
            // and name.
            get { return null; }
        }
        public IEntryString AcInputSourceName
        {
            get { return null; }
        }

        public IAcInputGroup AcInputsGlobal
        {
            get
            {
                // No global AC input group; only the per-phase groups in AcInputs.
                return null;
            }
        }

        public List<IAcInputGroup> AcInputs
        {
            get
            {
                // Built from the node's phase group array on every get.
                return AcInputGroup.GetGenericList<T2SLiveAcInGroup>(MyNodeT2S.T2SPhaseGroup, 1);
            }
        }

        public ISystem SystemInterface
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// The string argument is ignored; the result only reports whether the reload request was
        /// queued.
        /// </summary>
        SomeEnum.SetValueCode ControlConfigReload(string s)
        {
            if (AskConfigReload() == true)
                return SomeEnum.SetValueCode.CommandExecuting;
            else
                return SomeEnum.SetValueCode.CommandCanceled;
        }

        /// <summary>
        /// The string argument is ignored; CommandCanceled means the state machine was busy.
        /// </summary>
        SomeEnum.SetValueCode ControlConfigSave(string s)
        {
            if (AskConfigSave() == true)
                return SomeEnum.SetValueCode.CommandExecuting;
            else
                return SomeEnum.SetValueCode.CommandCanceled;
        }
        /// <summary>
        /// Reports CommandExecuting without checking any result from the node.
        /// </summary>
        SomeEnum.SetValueCode ControlTurnOffAllModules(string s)
        {
            MyNodeT2S.TurnOffAllModules();
            return SomeEnum.SetValueCode.CommandExecuting;
        }
        SomeEnum.SetValueCode ControlTurnOnAllModules(string s)
        {
            MyNodeT2S.TurnOnAllModules();
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        #region SubClasses
        //~~~~~~~~~~~~~~~~~~~~   Structures   ~~~~~~~~~~~~~~~~~~~~

        enum StateOfConfig { NothingToDo, NeedConfigLoad, NeedSavingConfiguration, LoadingConfigurationFromT2S, SavingConfigurationToT2S };
        #endregion
    }
    //____________________________________________________________________________________
    //____________________________________________________________________________________
    //____________________________________________________________________________________
    //____________________________________________________________________________________
    public class ProxyInverterT2S : ProxyEquipment
    {
        /// <summary>
        /// The table initialisers dereference this without a null check, while the serial number
        /// members fall back to an empty string when it is null.
        /// </summary>
        private T2SInverterModule _invModule;
        private ProxyInverterT2S(Inverter inverter, T2SInverterModule invModule):base(inverter)
        {
            // Automatic removal of the absent inverter is turned off, which matches the system
            // proxy marking missing modules absent rather than deleting them.
            inverter.AutoRemoveIfAbsent = false;
            _invModule = invModule;

            BindedEqu.InitTableAll();
        }
        public static ProxyInverterT2S BindWithInverter(Inverter inverter, T2SInverterModule invModule)
        {
            return new ProxyInverterT2S(inverter, invModule);
        }


        /// <summary>
        /// Prefixes the serial number formatted with StringMgr's culture, e.g. serial 1234 gives
        /// "SN1234"; empty when no module is bound.
        /// </summary>
        public override string MyShortDescription()
        {
            if(_invModule != null)
                return "SN" + _invModule.OdLiveModule01ISerialNumber.Value.ToString(StringMgr.TheCultureInfo);

            return "";
        }

        /// <summary>
        /// Same serial number as MyShortDescription without the "SN" prefix.
        /// </summary>
        public override String DescriptionSerialNumber()
        {
            if (_invModule != null)
                return _invModule.OdLiveModule01ISerialNumber.Value.ToString(StringMgr.TheCultureInfo);

            return "";
        }


        /// <summary>
        /// Each table initialiser clears its table and then lets the module add its own entries, so
        /// calling one again rebuilds rather than duplicates the table.
        /// </summary>
        public override void InitTableDescription()
        {
            BindedEqu.TableDescription.Clear();
            _invModule.AddToDescriptionTable(BindedEqu);
        }
        public override void InitTableAlarm()
        {
            BindedEqu.TableAlarm.Clear();
            _invModule.AddToAlarmTable(BindedEqu);

        }
        public override void InitTableData()
        {
            BindedEqu.TableData.Clear();
            _invModule.AddToDataTable(BindedEqu);
        }
        public override void InitTableConfig()
        {
            BindedEqu.TableConfig.Clear();
            _invModule.AddToConfigTable(BindedEqu);
        }
        public override void InitTableControl()
        {
            BindedEqu.TableControl.Clear();
            _invModule.AddToControlTable(BindedEqu);
        }

    }
    //____________________________________________________________________________________
    //____________________________________________________________________________________
    //____________________________________________________________________________________
}
