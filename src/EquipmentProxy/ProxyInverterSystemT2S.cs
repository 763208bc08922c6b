/*
 * Binds an InverterSystem equipment to a T2S node and builds the equipment's tables from that
 * node. The constructor links the equipment and the proxy to each other, and LinkWithT2SNode must
 * run before any table is built, because every initializer dereferences MyNodeT2S. Each
 * RefreshSlow call runs a small state machine that loads the configuration from the T2S or saves
 * it back; controls 1 and 2 request these through AskConfigReload and AskConfigSave. The same call
 * then discovers inverter modules and counts the inverters in alarm, and that count drives alarms
 * 1 and 2. The state starts at NeedConfigLoad, so the first refresh with the node available begins
 * a load.
 */
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;

namespace ZalmeMex.EquipmentProxy
{
    public class ProxyInverterSystemT2S : ProxyEquipment
    {
        private readonly InverterSystem _inverterSyst;
        public NodeT2S MyNodeT2S;
        private StateOfConfig _stateConfig = StateOfConfig.NeedConfigLoad;
        /// <summary>
        /// Written at the end of each RefreshSlow pass and read later by the alarm activation
        /// rules.
        /// </summary>
        private uint _numberInverterInAlarm;
        /// <summary>
        /// Counts discovery passes, so that inverters are added only after the node has been polled
        /// for a while.
        /// </summary>
        private uint _delayBeforeAddInverter;

        public ProxyInverterSystemT2S(InverterSystem invs) : base(invs)
        {
            _inverterSyst = invs;
            _inverterSyst.ProxyIsT2S = this;
            BindedEqu = invs;
        }

        public void LinkWithT2SNode(NodeT2S node)
        {
            MyNodeT2S = node;
            node.EquipmentSimpleLink = BindedEqu;
            // Tables are built only once the node is set, because the Init methods read from
            // MyNodeT2S.
            BindedEqu.InitTableAll();
        }

        #region init tables
        public override void InitTableDescription()
        {
            BindedEqu.TableDescription.Clear();
            BindedEqu.AddStandardEquipmentDescriptionReference(1, 2);

            MyNodeT2S.AddToDescriptionTable(BindedEqu);
        }

        public override void InitTableAlarm()
        {
            BindedEqu.TableAlarm.Clear();

            // The activation lambdas read _numberInverterInAlarm when the rule is evaluated, not
            // when the alarm is created. With a count of 2, alarm 2 is active and alarm 1 is not,
            // because rule 1 requires exactly 1.
            new ElementAlarm(BindedEqu, 1, "One Inverter in Alarm",
                "Inverters",  SomeEnum.SeverityType.Minor, 0,
                new ElementAlarm.ActivationRules(() => _numberInverterInAlarm == 1),
                    "One Inverter is in alarm. Check specific Inverter Alarm table.", 5);

            new ElementAlarm(BindedEqu, 2, "More Than One Inverter in Alarm",
                "Inverters", SomeEnum.SeverityType.Major,0,
                new ElementAlarm.ActivationRules(() => _numberInverterInAlarm > 1),
                "More than one Inverter are in alarm", 10);

            // The node's alarms (ids up to 255) come after 1 and 2: the SNMP alarm bit vector is
            // sized from the id of the last row.
            MyNodeT2S.AddToAlarmTable(BindedEqu);

        }

        public override void InitTableData()
        {
            BindedEqu.TableData.Clear();
            MyNodeT2S.AddToDataTable(BindedEqu);
        }

        public override void InitTableConfig()
        {
            BindedEqu.TableConfig.Clear();
            MyNodeT2S.AddToConfigTable(BindedEqu, 1);

        }

        public override void InitTableControl()
        {
            BindedEqu.TableControl.Clear();
            // Both configuration controls return CommandCanceled when the request is refused, that
            // is whenever a load or save is already pending or running.
            new ElementControl(BindedEqu, 1, "Load Actual Configuration Running on T2S", "Inverter System", "",
                a => AskConfigReload() ? SomeEnum.SetValueCode.CommandExecuting : SomeEnum.SetValueCode.CommandCanceled
                    , "This control will reload the configuration of the T2S inside the Configuration Element of the Inverter System. It returns 'command canceled' if all the information is not yet read", false, null);

            new ElementControl(BindedEqu, 2, "Save Configuration To T2S", "Inverter System", "",
                a => AskConfigSave() ? SomeEnum.SetValueCode.CommandExecuting : SomeEnum.SetValueCode.CommandCanceled,
                    "Save Configuration To T2S", false, null);

            new ElementControl(BindedEqu, 11, "Turn All Modules Off", "Modules", "",
                a =>
                {
                    MyNodeT2S.TurnOffAllModules();
                    return SomeEnum.SetValueCode.CommandExecuting;
                },
                    "Turn All Modules Off", false, null);
            new ElementControl(BindedEqu, 12, "Turn All Modules On", "Modules", "",
                a =>
                {
                    MyNodeT2S.TurnOnAllModules();
                    return SomeEnum.SetValueCode.CommandExecuting;
                },
                    "Turn All Modules On", false, null);

            BindedEqu.AddStandardEquipmentControl();
        }
        #endregion


        /// <summary>
        /// Walks every module slot, and slot i stands for inverter i+1. An invalid presence entry
        /// is skipped. A value of 1 creates the inverter, or marks it present again, but only from
        /// the 61st call onward. A value of 0 marks a known inverter absent with no delay, and any
        /// other value is ignored. For example, on the 61st call an unknown module present at slot
        /// 3 creates inverter 4.
        /// </summary>
        public void RefreshListofInverterModule()
        {
            _delayBeforeAddInverter++;
            for (uint i = 0; i < MyNodeT2S.T2SModule.Length; i++)
            {
                
                if (MyNodeT2S.OdLiveModule0XbPresent[i].Valid)
                {
                    if (MyNodeT2S.OdLiveModule0XbPresent[i].Value == 1)
                    {
                        // Add only after more than 60 refreshes
                        // IF the inverter is not already known
                        if (_delayBeforeAddInverter > 60)
                        {
                            if (!_inverterSyst.DicoInverter.ContainsKey(i + 1))
                            {
                                var inv = Inverter.CreateOrGetFromDeviceInventory(CompasMonitoringGlobals, _inverterSyst, i+1, 0);

                                // A fresh module object replaces the slot's content before it is
                                // handed to the inverter's proxy.
                                MyNodeT2S.T2SModule[i] = new T2SInverterModule(MyNodeT2S, (ushort)(i + 1));
                                inv.CheckProxyInverterT2S();
                                inv.ProxyInverterT2s.InitInverter(MyNodeT2S.T2SModule[i]);
                            }
                            else
                            {
                                _inverterSyst.DicoInverter[i + 1].Present = true;
                            }
                        }
                    }
                    // Mark the inverter absent if the T2S tells us that the module is not here
                    else if (MyNodeT2S.OdLiveModule0XbPresent[i].Value == 0)
                    {
                        if (_inverterSyst.DicoInverter.ContainsKey(i + 1))
                            _inverterSyst.DicoInverter[i + 1].Present = false;
                    }
                }

            }
        }

        /// <summary>
        /// Accepts the request only from the idle state. Otherwise it returns false and leaves the
        /// state unchanged, so a running load or save is never interrupted.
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
        /// Same rule as AskConfigReload. The save itself runs in RefreshSlow.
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

        #region refresh
        public override void RefreshSlow()
        {
            // When the node is missing or unavailable, the equipment is only marked absent.
            // Configuration state, discovery and the alarm count stay as they were until the node
            // returns.
            if (MyNodeT2S == null || !MyNodeT2S.IsAvailable)
            {
                _inverterSyst.Present = false;
                return;
            }

            _inverterSyst.Present = true;

            // These checks run one after another, so a request moves into its working state and
            // makes its first load or save attempt in the same pass.
            if (_stateConfig == StateOfConfig.NeedConfigLoad)
            {
                BindedEqu.AddEvent(new ElementEvent( BindedEqu.GetUniqueEventId(),"Loading Configuration from T2S - Changes not allowed",SomeEnum.SeverityType.None));
                _stateConfig = StateOfConfig.LoadingConfigurationFromT2S;
            }
            if (_stateConfig == StateOfConfig.LoadingConfigurationFromT2S)
            {

                // Loading stays in progress, and is retried on each slow refresh, until
                // LoadT2SConfiguration returns true.
                if (MyNodeT2S.LoadT2SConfiguration())
                {
                    BindedEqu.AddEvent(
                        new ElementEvent( BindedEqu.GetUniqueEventId(),"T2S Configuration Loaded - Changes now allowed",SomeEnum.SeverityType.None));
                    _stateConfig = StateOfConfig.NothingToDo;
                }
            }
            if (_stateConfig == StateOfConfig.NeedSavingConfiguration)
            {


                BindedEqu.AddEvent(new ElementEvent(BindedEqu.GetUniqueEventId(),
                    "Saving Configuration to T2S", SomeEnum.SeverityType.None));
                _stateConfig = StateOfConfig.SavingConfigurationToT2S;
            }

            if (_stateConfig == StateOfConfig.SavingConfigurationToT2S)
            {
                // This is called once per slow refresh until it reports a result other than
                // Ongoing.
                var ret = MyNodeT2S.SaveConfigToGARDERASystem();

                // Ongoing means the save is still running. Any other result ends it, and anything but
                // ConfigSaved is reported as rejected.
                if (ret != NodeT2S.SaveToT2SState.Ongoing)
                {
                    _stateConfig = StateOfConfig.NothingToDo;
                    if (ret == NodeT2S.SaveToT2SState.ConfigSaved)
                        BindedEqu.AddEvent(new ElementEvent( BindedEqu.GetUniqueEventId(),
                        "Configuration Saved to T2S", SomeEnum.SeverityType.None));
                    else
                       BindedEqu.AddEvent(new ElementEvent(BindedEqu.GetUniqueEventId(),
                           "Configuration Invalid - Not accepted by T2S", SomeEnum.SeverityType.None));

                    _stateConfig = StateOfConfig.NothingToDo;
                }
            }

            // Discovery and the node's alarm and disabled-entry refreshes run on every available
            // pass, whatever the configuration state.
            RefreshListofInverterModule();
            MyNodeT2S.RefreshAlarmsLists();
            MyNodeT2S.RefreshDisabledEntries();

            // The count covers every known inverter whose status is Alarms. It is taken after this
            // pass's module and alarm refreshes.
            var errorsForInverter = 0u;
            foreach (uint key in _inverterSyst.DicoInverter.Keys)
            {
                if (_inverterSyst.DicoInverter[key].Status == SomeEnum.Status.Alarms)
                {
                    errorsForInverter++;
                }
            }
            _numberInverterInAlarm = errorsForInverter;
        }


        /// <summary>
        /// RefreshSlow moves NeedConfigLoad to LoadingConfigurationFromT2S and then to NothingToDo.
        /// It moves NeedSavingConfiguration to SavingConfigurationToT2S and then to NothingToDo.
        /// </summary>
        public enum StateOfConfig
        {
            NothingToDo,
            NeedConfigLoad,
            NeedSavingConfiguration,
            LoadingConfigurationFromT2S,
            ConfigurationLoaded,
            SavingConfigurationToT2S
        }

        #endregion
    }
}
