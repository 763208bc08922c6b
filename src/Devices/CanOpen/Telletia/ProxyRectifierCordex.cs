/*
 * Connects one Rectifier equipment to a CANopen rectifier node and turns the node's
 * object-dictionary values into the alarm, data, description and control tables the equipment
 * exposes. BindWithRectifier creates the proxy, LinkWithCANNodeRectifier attaches the node and
 * rebuilds the tables, and UnlinkWithCANNodeRectifier detaches it again. While a node is linked,
 * RefreshSlow keeps it in line with the DC system: it updates presence and alarm caches, pushes
 * configuration values, starts or stops the module, clears load-share and charge-current offsets,
 * and re-requests identity strings. Every command to the node is an 8-byte frame on RPDO 2, with a
 * command code in byte 0 and its argument in byte 1.
 */
namespace ZalmeMex.Devices.CanOpen.Telletia
{
    using System;
    using System.Text;
    using ZalmeMex.Abstractions;
    using ZalmeMex.CStr;
    using ZalmeMex.Elements;
    using ZalmeMex.Entry;
    using ZalmeMex.EquipmentBase;
    using ZalmeMex.EquipmentProxy;
    using ZalmeMex.Equipments;
    using ZalmeMex.Features.CanOpen;
    using ZalmeMex.Features.License;
    using ZalmeMex.Features.Platform;
    using ZalmeMex.Features.Strings;
    using ZalmeMex.CanOpen.Nodes;

    /// <summary>
    /// Instances come only from BindWithRectifier. Most members use MyCANRectifier and ProxyDcCor
    /// without a null check, so they need a linked node and a DC system proxy of the Cordex type.
    /// </summary>
    public class ProxyRectifierCordex : ProxyEquipment
    {
        /// <summary>
        /// Shared by all instances. It is created by the first InitTableControl call and reused by
        /// every later one.
        /// </summary>
        private static ElementControl.GetArrayOfAvailableArguments _availablePhasesDelegate;
        /// <summary>
        /// Shared by all instances. It is created by the first InitTableData call and reused, so
        /// every EdRectMode gets the same null-returning value delegate.
        /// </summary>
        private static EntryDelegates.MyGetObjectDelegate _noObjectDelegate;
        /// <summary>
        /// Counts RefreshSlow passes that run with a linked node. Each pass where the count is a
        /// multiple of ten sends an alarm-vector request: passes 0, 10, 20 and so on.
        /// </summary>
        private int _counterAlarmRefresh;
        /// <summary>
        /// This settings word is pushed to the node's OdConfBooleanSettings on each slow refresh.
        /// The constructor sets it to 0x20, and this class never changes it afterwards.
        /// </summary>
        private readonly CordexBooleanSettings _cordexBooleanSettings;
        /// <summary>
        /// The bound equipment. RefreshPresence writes its Present flag, and its Id identifies this
        /// rectifier to the DC system proxy.
        /// </summary>
        private Rectifier _myRectifier;
        /// <summary>
        /// Stays null until LinkWithCANNodeRectifier runs and becomes null again after
        /// UnlinkWithCANNodeRectifier.
        /// </summary>
        public NodeRectifierCordex MyCANRectifier;
        /// <summary>
        /// Added to the system-wide start delay before that delay is pushed to the node. For
        /// example, a system delay of 5 plus a ModuleDelay of 2 gives a target of 7.
        /// </summary>
        public uint ModuleDelay;
        public ElementAlarm EaACFail;
        public ElementAlarm EaRectifierFail;
        public ElementAlarm EaRectifierMinor;
        public ElementAlarm EaTempError;
        public ElementAlarm EaRemoteOff;
        public ElementAlarm EaACHigh;
        public ElementAlarm EaShortError;
        public ElementAlarm EaFanError;
        public ElementAlarm EaDeratingError;
        public ElementAlarm EaACDerating;
        public ElementAlarm EaThermalDerating;
        public ElementAlarm EaBatteryTest;
        public ElementAlarm EaCommError;
        public ElementData EdOutputPower;
        public ElementData EdOutputVoltage;
        public ElementData EdOutputCurrent;
        public ElementData EdOutputPowerMax;
        public ElementData EdOutputCurrentMax;
        public ElementData EdRectMode;
        public ElementData EdInputVoltage;
        public ElementData EdTemperature;
        public ElementData EdTemperatureMaxReached;
        public ElementData EdFanVoltage;
        public ElementData EdPowerRating;
        public ElementData EdServiceTime;
        public ElementData EdThermalAging;
        public ElementData EdConvertedEnergy;
        public ElementData EdLowTemperatureCount;
        public ElementData EdHighInputVoltageCount;
        public ElementControl EcoLocateRect;
        public ElementControl EcoChangePhase;

        /// <summary>
        /// Private, so BindWithRectifier is the only way to create an instance. The boolean
        /// settings start at 0x20 here.
        /// </summary>
        private ProxyRectifierCordex(Rectifier rect) : base(rect)
        {
            this._cordexBooleanSettings = new CordexBooleanSettings();
            this._myRectifier = rect;
            this._cordexBooleanSettings.BooleanSettings = 0x20;
        }

        /// <summary>
        /// Sends command 2 with the offset truncated to its low byte, so a negative step goes out
        /// in two's complement: -100 becomes 0x9C (156). A zero offset sends nothing. FixCccOffset
        /// keeps every argument within -100..100.
        /// </summary>
        public void AdjustcccVoltage(int offsetAdjustement)
        {
            if (offsetAdjustement != 0)
            {
                byte[] datas = new byte[8];
                datas[0] = 2;
                datas[1] = (byte) offsetAdjustement;
                this.MyCANRectifier.CanOpenMgr.RpdoSend(this.MyCANRectifier.MyNodeId, 2, datas);
            }
        }

        /// <summary>
        /// Sends command 1 with the offset in hundredths truncated to a byte, so 0.1 becomes 10.
        /// Any offset whose magnitude is 0.01 or less sends nothing.
        /// </summary>
        public void AdjustVoltage(float offsetAdjustement)
        {
            if (Math.Abs(offsetAdjustement) > 0.01f)
            {
                byte[] datas = new byte[8];
                datas[0] = 1;
                datas[1] = (byte) (offsetAdjustement * 100f);
                this.MyCANRectifier.CanOpenMgr.RpdoSend(this.MyCANRectifier.MyNodeId, 2, datas);
            }
        }

        /// <summary>
        /// Sends command 0x45 with an empty argument. RefreshSlow calls it on every tenth pass.
        /// </summary>
        public void AskAlarmVectorRefresh()
        {
            byte[] datas = new byte[8];
            datas[0] = 0x45;
            this.MyCANRectifier.CanOpenMgr.RpdoSend(this.MyCANRectifier.MyNodeId, 2, datas);
        }

        /// <summary>
        /// Acts only after the node reports a new charge-current-control value. The correction
        /// needed is the system's accumulated offset minus that reported value.
        /// </summary>
        public void CheckCccOffset()
        {
            if (this.MyCANRectifier.OdChargeCurrentControl.UpdateReceived)
            {
                // Example: an accumulated offset of 120 against a reported 20 gives a difference
                // of 100, which FixCccOffset sends as a single step.
                int difference = this.ProxyDcCor.AccumulatedOffsetCcc - ((int) this.MyCANRectifier.OdChargeCurrentControl.Value);
                if (Math.Abs(difference) >= 1)
                {
                    this.FixCccOffset(difference);
                    // The update flag is cleared only when a correction is sent. With a zero
                    // difference it stays set, and the check runs again on the next pass.
                    this.MyCANRectifier.OdChargeCurrentControl.UpdateReceived = false;
                }
            }
        }

        /// <summary>
        /// Maps Float, Boost, Test and Safe to arguments 0, 1, 2 and 3 of command 0x3e. Any other
        /// mode returns early and sends nothing.
        /// </summary>
        public void ChangeMode(EDcOperatingMode dcmode)
        {
            byte[] datas = new byte[8];
            datas[0] = 0x3e;
            if (dcmode == EDcOperatingMode.Float)
            {
                datas[1] = 0;
            }
            else if (dcmode == EDcOperatingMode.Boost)
            {
                datas[1] = 1;
            }
            else if (dcmode == EDcOperatingMode.Test)
            {
                datas[1] = 2;
            }
            else if (dcmode == EDcOperatingMode.Safe)
            {
                datas[1] = 3;
            }
            else
            {
                return;
            }
            this.MyCANRectifier.CanOpenMgr.RpdoSend(this.MyCANRectifier.MyNodeId, 2, datas);
        }

        /// <summary>
        /// Sends command 0x43 with no argument. RefreshSlow sends it either before or after the
        /// stepwise voltage adjustments, depending on the sign of the offset.
        /// </summary>
        public void ClearLoadshareOffset()
        {
            byte[] datas = new byte[8];
            datas[0] = 0x43;
            this.MyCANRectifier.CanOpenMgr.RpdoSend(this.MyCANRectifier.MyNodeId, 2, datas);
        }

        /// <summary>
        /// Any non-zero masked value counts as true, so callers can pass the result of value &amp;
        /// bit without shifting it.
        /// </summary>
        public bool ToBool(uint a) => 
            (a > 0);

        /// <summary>
        /// Gives the display text for the mode. OdStatusInputShutdown has no case, and neither do
        /// raw nibble values 11 to 15, so both return "???".
        /// </summary>
        public string CordexStatusModeToString(CordexStatusModes csm)
        {
            switch (csm)
            {
                case CordexStatusModes.OdStatusNoMode:
                    return "Unknown";

                case CordexStatusModes.OdStatusFloatMode:
                    return "Float";

                case CordexStatusModes.OdStatusEqualizeMode:
                    return "Equalize";

                case CordexStatusModes.OdStatusBatteryTestMode:
                    return "Battery Test";

                case CordexStatusModes.OdStatusSafeMode:
                    return "Safe";

                case CordexStatusModes.OdStatusSoftStartMode:
                    return "Soft Start Mode";

                case CordexStatusModes.OdStatusSystemStartDelay:
                    return "System Start Delay";

                case CordexStatusModes.OdStatusModuleStartDelay:
                    return "Module Start Delay";

                case CordexStatusModes.OdStatusModuleOff:
                    return "Module Off";

                case CordexStatusModes.OdStatusThermalShutdown:
                    return "Thermal Shutdown";
            }
            return "???";
        }

        /// <summary>
        /// The phase is stored as the CustomId of this node's entry in the LSS master's device
        /// dictionary. The method returns 0 when no node or manager is linked or the node id has no
        /// entry, and the phase data describes 0 as unconfigured.
        /// </summary>
        public uint GetPhaseNumber()
        {
            if ((this.MyCANRectifier == null) || (this.MyCANRectifier.CanOpenMgr == null))
            {
                return 0;
            }
            var info = this.MyCANRectifier.CanOpenMgr.LssMaster.DicoLssDevices;
            if (info.ContainsKey(this.MyCANRectifier.MyNodeId))
            {
                return info[this.MyCANRectifier.MyNodeId].CustomId;
            }
            return 0;
        }

        /// <summary>
        /// Alarm ids are 1, 2, 3, 4, 5 and 7, and then 10, 11 and 12 from the pre-incremented
        /// counter. Each alarm's activation rule reads the node's bits live through the Is...Active
        /// methods below.
        /// </summary>
        public override void InitTableAlarm()
        {
            TableAlarm.Clear();
            this.EaRectifierFail = new ElementAlarm(this.BindedEqu, 1, CStrGeneric.Failure, CStrGeneric.Converter, null, ZalmeMex.Elements.SomeEnum.SeverityType.Major, 0, new EntryDelegates.ActivationRules(this.IsRectifierFailActive), CStrHelp.RectifierFailHelp.Str, 10) {
                CachedMode = true
            };
            this.EaRectifierMinor = new ElementAlarm(this.BindedEqu, 2, CStrGeneric.MinorFailure, CStrGeneric.Converter, null, ZalmeMex.Elements.SomeEnum.SeverityType.Minor, 0, new EntryDelegates.ActivationRules(this.IsRectifierMinorActive), CStrHelp.RectifierMinorHelp.Str, 10) {
                CachedMode = true
            };
            this.EaACFail = new ElementAlarm(this.BindedEqu, 3, CStrGeneric.SourceFailure, CStrGeneric.ACInput, null, ZalmeMex.Elements.SomeEnum.SeverityType.Major, 0, new EntryDelegates.ActivationRules(this.IsACFailActive), "The rectifier is in AC Failure.") {
                CachedMode = true
            };
            this.EaTempError = new ElementAlarm(this.BindedEqu, 4, CStrGeneric.TooHigh, CStrGeneric.Converter, CStrGeneric.Temperature, ZalmeMex.Elements.SomeEnum.SeverityType.Major, 0, new EntryDelegates.ActivationRules(this.IsOverTemperatureActive), "The rectifier is too warm.") {
                CachedMode = true
            };
            this.EaRemoteOff = new ElementAlarm(this.BindedEqu, 5, CStrGeneric.RemoteOff, CStrGeneric.Converter, null, ZalmeMex.Elements.SomeEnum.SeverityType.Warning, 0, new EntryDelegates.ActivationRules(this.IsRemoteOffActive), "The rectifier is in remote off.", 10) {
                CachedMode = true
            };
            // Unlike the other alarms, this one is created without CachedMode.
            this.EaCommError = new ElementAlarm(this.BindedEqu, 7, CStrGeneric.CommunicationFailure, ZalmeMex.Elements.SomeEnum.SeverityType.Warning, 0, new EntryDelegates.ActivationRules(this.IsCommLostActive), "The Communication With the rectifier has been lost.");
            // Starts at 9 because each following alarm uses ++idAlarm, so fan, current-limit and
            // power-limit alarms get ids 10, 11 and 12.
            uint idAlarm = 9;
            this.EaFanError = new ElementAlarm(this.BindedEqu, ++idAlarm, CStrGeneric.FanFailure, ZalmeMex.Elements.SomeEnum.SeverityType.Major, 0, new EntryDelegates.ActivationRules(this.IsFanFailActive), CStrHelp.FanFailHelp.Str) {
                CachedMode = true
            };
            ElementAlarm currentLimitAlarm = new ElementAlarm(this.BindedEqu, ++idAlarm, CStrGeneric.CurrentLimitation, ZalmeMex.Elements.SomeEnum.SeverityType.Warning, 0, new EntryDelegates.ActivationRules(this.IsCurrentLimitActive), CStrHelp.CurrentLimitHelp.Str) {
                CachedMode = true
            };
            ElementAlarm powerLimitAlarm = new ElementAlarm(this.BindedEqu, ++idAlarm, CStrGeneric.PowerLimitation, ZalmeMex.Elements.SomeEnum.SeverityType.Warning, 0, new EntryDelegates.ActivationRules(this.IsPowerLimitActive), CStrHelp.PowerLimitHelp.Str) {
                CachedMode = true
            };
        }

        /// <summary>
        /// This equipment defines no configuration entries; the table is only cleared.
        /// </summary>
        public override void InitTableConfig()
        {
            base.TableConfig.Clear();
        }

        /// <summary>
        /// Control 1 starts the locate sequence. Control 5 sets the AC phase: it reads the current
        /// phase through GetPhaseNumber and offers the choices from GetAvailablePhases.
        /// </summary>
        public override void InitTableControl()
        {
            ElementControl.ControlFunction fonc = null;
            base.TableControl.Clear();
            this.EcoLocateRect = this.BindedEqu.ElementControl(1, CStrGeneric.Blink, CStrGeneric.Converter, null, new ElementControl.ControlFunction(this.LocateControl), "", null);
            this.EcoChangePhase = this.BindedEqu.ElementControl(5, CStrGeneric.SetConverterAcPhase, CStrGeneric.ACInput, null, new ElementControl.ControlFunction(this.ChangePhaseControl), "", new EntUintDelegate(new EntUintDelegate.ReadUintDelegate(this.GetPhaseNumber)));
            ElementControl eco = this.EcoChangePhase;
            if (_availablePhasesDelegate == null)
            {
                _availablePhasesDelegate = new ElementControl.GetArrayOfAvailableArguments(ProxyRectifierCordex.GetAvailablePhases);
            }
            eco.MyGetArrayOfAvailableArguments = _availablePhasesDelegate;
            // In emulation mode only, control 100 is added. It writes arbitrary ASCII text into
            // the node's hardware-version entry, which also serves as the control's value source,
            // so MyCANRectifier must already be set here.
            if (PlatformMgr.IsEmulationMode)
            {
                Equipment binded = this.BindedEqu;
                uint idControl = 100;
                InternalStr labelCommand = InternalStr.New("Test write");
                StrPtr labelDestination = CStrGeneric.Converter;
                if (fonc == null)
                {
                    fonc = new ElementControl.ControlFunction(this.TestWriteControl);
                }
                binded.ElementControl(idControl, labelCommand, labelDestination, null, fonc, "", this.MyCANRectifier.OdManufacturerHardwareVersion);
            }
        }

        /// <summary>
        /// Data ids are 1, 3, 7 and 8, then 11 to 15 after idData is reset to 10 and
        /// pre-incremented. The values are read from the node when they are requested, not copied
        /// at this point.
        /// </summary>
        public override void InitTableData()
        {
            this.EdOutputCurrent = new ElementData(this.BindedEqu, 1, CStrGeneric.Current, CStrGeneric.DCOutput, null, ZalmeMex.Elements.Unit.Ampere, new EntryDelegates.MyGetDelegate(this.GetOutputCurrentText), new EntryDelegates.MyGetObjectDelegate(this.GetOutputCurrentValue), RecordMode.DisabledByDefault, "The current delivered by the rectifier");
            this.EdOutputVoltage = new ElementData(this.BindedEqu, 3, CStrGeneric.Voltage, CStrGeneric.DCOutput, null, ZalmeMex.Elements.Unit.Volt, new EntryDelegates.MyGetDelegate(this.GetOutputVoltageText), new EntryDelegates.MyGetObjectDelegate(this.GetOutputVoltageValue), RecordMode.DisabledByDefault, "The output voltage of the rectifier");
            new ElementData(this.BindedEqu, 7, CStrGeneric.PowerRatio, CStrGeneric.DCOutput, null, ZalmeMex.Elements.Unit.Percent, new EntryDelegates.MyGetDelegate(this.GetPercentLoadingText), new EntryDelegates.MyGetObjectDelegate(this.GetPercentLoadingValue), RecordMode.DisabledByDefault, "This is the ratio power/available power");
            ProxyRectifierCordex proxy = this;
            Equipment equipment1 = this.BindedEqu;
            uint idData = 8;
            StrPtr labelConst = CStrGeneric.Mode;
            StrPtr parent = CStrGeneric.Converter;
            ZalmeMex.Elements.Unit none = ZalmeMex.Elements.Unit.None;
            EntryDelegates.MyGetDelegate getSemanticValue = new EntryDelegates.MyGetDelegate(this.GetRectModeText);
            if (_noObjectDelegate == null)
            {
                _noObjectDelegate = new EntryDelegates.MyGetObjectDelegate(ProxyRectifierCordex.GetNoObject);
            }
            // The mode is exposed only as text; its value delegate returns null.
            proxy.EdRectMode = new ElementData(equipment1, idData, labelConst, parent, null, none, getSemanticValue, _noObjectDelegate, RecordMode.DisabledByDefault, "The internal mode of the rectifier");
            // The following ++idData calls give input voltage 11, temperature 12, phase 13,
            // service time 14 and converted energy 15.
            idData = 10;
            this.EdInputVoltage = new ElementData(this.BindedEqu, ++idData, CStrGeneric.Voltage, CStrGeneric.ACInput, null, ZalmeMex.Elements.Unit.Volt, new EntryDelegates.MyGetDelegate(this.GetInputVoltageText), new EntryDelegates.MyGetObjectDelegate(this.GetInputVoltageValue), RecordMode.DisabledByDefault, "The rectifier AC Input voltage (For CAN capable rectifiers)");
            this.EdTemperature = new ElementData(this.BindedEqu, ++idData, CStrGeneric.Temperature, CStrGeneric.Converter, null, ZalmeMex.Elements.Unit.DegreeCelsius, new EntryDelegates.MyGetDelegate(this.GetTemperatureText), new EntryDelegates.MyGetObjectDelegate(this.GetTemperatureValue), RecordMode.DisabledByDefault, "The rectifier temperature (For CAN capable rectifiers)");
            new ElementData(this.BindedEqu, ++idData, CStrGeneric.Phase, CStrGeneric.ACInput, null, ZalmeMex.Elements.Unit.NoneNumber, new EntryDelegates.MyGetDelegate(this.GetPhaseText), new EntryDelegates.MyGetObjectDelegate(this.GetPhaseValue), RecordMode.DisabledByDefault, "The rectifier Phase - 0 means unconfigured", LicInfo.Basic);
            // Service time and energy are bound directly to node entries instead of delegates, so
            // MyCANRectifier must be set before InitTableData runs.
            this.EdServiceTime = new ElementData(this.BindedEqu, ++idData, CStrGeneric.ServiceTime, CStrGeneric.Converter, null, ZalmeMex.Elements.Unit.Minute, this.MyCANRectifier.OdServiceTime, RecordMode.DisabledByDefault, "The rectifier total service time, in second (For CAN capable rectifiers)");
            this.EdConvertedEnergy = new ElementData(this.BindedEqu, ++idData, CStrGeneric.ConvertedEnergy, CStrGeneric.Converter, null, ZalmeMex.Elements.Unit.KiloWattHour, this.MyCANRectifier.OdEnergy, RecordMode.DisabledByDefault, "The total energy converted by the rectifier since the production. (For CAN capable rectifiers)");
        }

        /// <summary>
        /// Description ids are 1, 4, 5 and 0x15 (21). All of them are produced on demand from the
        /// node.
        /// </summary>
        public override void InitTableDescription()
        {
            new ElementDescription(this.BindedEqu, 1, CStrGeneric.ProductName, CStrGeneric.ProductInfo, null, new EntryDelegates.MyGetDelegate(this.GetProductName), null, "The rectifier product name");
            new ElementDescription(this.BindedEqu, 4, CStrGeneric.SoftwareReference, CStrGeneric.ProductInfo, null, new EntryDelegates.MyGetDelegate(this.GetSoftwareReference), null, "The rectifier software reference");
            new ElementDescription(this.BindedEqu, 5, CStrGeneric.SerialNumber, CStrGeneric.ProductInfo, null, new EntryDelegates.MyGetDelegate(this.GetSerialNumberText), null, "The rectifier serial number");
            new ElementDescription(this.BindedEqu, 0x15, CStrGeneric.CanOpenNodeId, CStrGeneric.CanBus, null, new EntryDelegates.MyGetDelegate(this.GetNodeIdText), null, "The CAN Bus Node ID", LicInfo.Basic);
        }

        /// <summary>
        /// Returns "SN" followed by the LSS serial number, for example "SN12345". It returns an
        /// empty string when the node, its InfoCo or its LssInfo is missing.
        /// </summary>
        public override string MyShortDescription()
        {
            if (((this.MyCANRectifier != null) && (this.MyCANRectifier.InfoCo != null)) && (this.MyCANRectifier.InfoCo.LssInfo != null))
            {
                return ("SN" + this.MyCANRectifier.InfoCo.LssInfo.SerialNumber.ToString(StringMgr.TheCultureInfo));
            }
            return "";
        }

        /// <summary>
        /// Gives the same serial number as MyShortDescription, without the "SN" prefix, and the
        /// same empty result when any link is missing.
        /// </summary>
        public override string DescriptionSerialNumber()
        {
            if (((this.MyCANRectifier != null) && (this.MyCANRectifier.InfoCo != null)) && (this.MyCANRectifier.InfoCo.LssInfo != null))
            {
                return this.MyCANRectifier.InfoCo.LssInfo.SerialNumber.ToString(StringMgr.TheCultureInfo);
            }
            return "";
        }

        /// <summary>
        /// Sends command 0x3f with argument 0. LocateControl reaches this rectifier through
        /// ProxyDcCor.Locate, not by calling this method directly.
        /// </summary>
        public void Locate()
        {
            byte[] datas = new byte[8];
            datas[0] = 0x3f;
            datas[1] = 0;
            this.MyCANRectifier.CanOpenMgr.RpdoSend(this.MyCANRectifier.MyNodeId, 2, datas);
        }

        public static ProxyRectifierCordex BindWithRectifier(Rectifier rect) => 
            new ProxyRectifierCordex(rect);

        /// <summary>
        /// Splits the difference into steps of at most 100 and sends each one through
        /// AdjustcccVoltage. For example, 250 is sent as 100, 100 and 50, and then the difference
        /// is 0.
        /// </summary>
        public void FixCccOffset(int cccOffsetDifference)
        {
            // The loop stops once the remaining magnitude is 1 or less, or after 10 steps. A
            // difference of 1500 therefore sends 10 steps of 100 and leaves 500 for a later call.
            for (uint i = 0; (Math.Abs(cccOffsetDifference) > 1.0) && (i < 10); i++)
            {
                int tmpOffset = cccOffsetDifference;
                if (Math.Abs(tmpOffset) > 100)
                {
                    if (tmpOffset < 0)
                    {
                        tmpOffset = -100;
                    }
                    else
                    {
                        tmpOffset = 100;
                    }
                    cccOffsetDifference -= tmpOffset;
                }
                else
                {
                    cccOffsetDifference = 0;
                }
                this.AdjustcccVoltage(tmpOffset);
            }
        }

        /// <summary>
        /// MyCANRectifier is assigned before InitTableAll because the table initializers here read
        /// node entries through it.
        /// </summary>
        public void LinkWithCANNodeRectifier(NodeRectifierCordex nodeCor)
        {
            this.MyCANRectifier = nodeCor;
            this.MyCANRectifier.EquipmentSimpleLink = this._myRectifier;
            this._myRectifier.InitTableAll();
        }

        /// <summary>
        /// Present follows the node's availability and is false whenever no node is linked.
        /// </summary>
        private void RefreshPresence()
        {
            if (this.MyCANRectifier != null)
            {
                this._myRectifier.Present = this.MyCANRectifier.IsAvailable;
            }
            else
            {
                this._myRectifier.Present = false;
            }
        }

        /// <summary>
        /// Runs in this order: presence, alarm cache, configuration push, periodic alarm request,
        /// remote-off state, load-share clearing, charge-current offset, boolean settings, and
        /// finally identity strings still waiting for an answer.
        /// </summary>
        public override void RefreshSlow()
        {
            this.RefreshPresence();
            if (this.MyCANRectifier != null)
            {
                if ((this.MyCANRectifier != null) && this.MyCANRectifier.AlarmsHasBeenUpdated)
                {
                    this.MyCANRectifier.AlarmsHasBeenUpdated = false;
                    // The node's alarm-update flag is consumed here, so the equipment's cached
                    // alarms are invalidated once for each update.
                    this.BindedEqu.InvalidateAlarmCache();
                }
                // Each call pairs a target value taken from the DC system configuration with the
                // node entry that holds the matching setting.
                CanOpenNode.CheckAndUpdateIfNecessary(this.ProxyDcCor.DcSysConfiguration.Vbus.Float25.Value, this.MyCANRectifier.OdConfFloatVoltage);
                CanOpenNode.CheckAndUpdateIfNecessary(this.ProxyDcCor.DcSysConfiguration.MyConfigBoost.EqualizeVoltage.Value, this.MyCANRectifier.OdConfEqualizeVoltage);
                // The battery-test voltage target is the configured end voltage minus 1: an end
                // voltage of 44 gives 43.
                CanOpenNode.CheckAndUpdateIfNecessary(this.ProxyDcCor.DcSysConfiguration.MyConfigTestBat.EndVoltage.Value - 1f, this.MyCANRectifier.OdConfBatteryTestVoltage);
                CanOpenNode.CheckAndUpdateIfNecessary(this.ProxyDcCor.DcSysConfiguration.Vbus.CordexSafeVoltage.Value, this.MyCANRectifier.OdConfSafeModeVoltage);
                // The over-voltage protection level is a fixed 60, not a configured value.
                CanOpenNode.CheckAndUpdateIfNecessary(60f, this.MyCANRectifier.OdConfOvpLevel);
                CanOpenNode.CheckAndUpdateIfNecessary(this.ProxyDcCor.DcSysConfiguration.Vbus.ExtraLow.Value, this.MyCANRectifier.OdConfLowOutputVoltageAlarm);
                CanOpenNode.CheckAndUpdateIfNecessary(this.ProxyDcCor.DcSysConfiguration.Vbus.ExtraHigh.Value, this.MyCANRectifier.OdConfHighOutputVoltageAlarm);
                CanOpenNode.CheckAndUpdateIfNecessary(this.ProxyDcCor.CordexSystemStartDelay.Value + this.ModuleDelay, this.MyCANRectifier.OdConfSystemStartDelay);
                if ((this._counterAlarmRefresh % 10) == 0)
                {
                    this.AskAlarmVectorRefresh();
                }
                this._counterAlarmRefresh++;
                // A start or stop command is sent only when the module's reported state disagrees
                // with what the DC system requires, so a matching state sends nothing.
                bool mustBeRemoteOff = this.ProxyDcCor.RectifierWithIdMustBeRemoteOff(this._myRectifier.Id);
                if (mustBeRemoteOff && (this.CordexStatusMode != CordexStatusModes.OdStatusModuleOff))
                {
                    this.StartStop(true);
                }
                else if (!mustBeRemoteOff && (this.CordexStatusMode == CordexStatusModes.OdStatusModuleOff))
                {
                    this.StartStop(false);
                }
                // Acts only on a valid load-share reading whose magnitude is greater than 0.1.
                if (this.MyCANRectifier.OdLoadShare.Valid && (Math.Abs(this.MyCANRectifier.OdLoadShare.Value) > 0.1))
                {
                    int i;
                    float step;
                    this.ProxyDcCor.DebugMsgRegulation("Clearing loadshare offset of rectifier " + this._myRectifier.Id.ToString(StringMgr.TheCultureInfo));
                    bool hadNegativeOffset = false;
                    float offset = this.MyCANRectifier.OdLoadShare.Value;
                    // Valid is cleared before the correction so that the same reading cannot
                    // trigger it again. AskRefresh at the end requests a fresh value.
                    this.MyCANRectifier.OdLoadShare.Valid = false;
                    // A positive offset is cleared before the voltage steps are sent. A negative
                    // offset is cleared after them.
                    if (offset < 0f)
                    {
                        hadNegativeOffset = true;
                    }
                    else
                    {
                        this.ClearLoadshareOffset();
                    }
                    // Sends steps of 0.1 and then the remainder. An offset of 0.35 goes out as
                    // about 0.1, 0.1, 0.1 and 0.05. With i running to 20, at most 21 steps are
                    // sent, about 2.1 in total.
                    for (i = 0; (Math.Abs(offset) > 0f) && (i <= 20); i++)
                    {
                        step = offset;
                        if (Math.Abs(step) > 0.1f)
                        {
                            if (step < 0f)
                            {
                                step = -0.1f;
                            }
                            else
                            {
                                step = 0.1f;
                            }
                            offset -= step;
                        }
                        else
                        {
                            offset = 0f;
                        }
                        this.AdjustVoltage(step);
                    }
                    if (hadNegativeOffset)
                    {
                        this.ClearLoadshareOffset();
                    }
                    this.MyCANRectifier.OdLoadShare.AskRefresh();
                }
                this.CheckCccOffset();
                CanOpenNode.CheckAndUpdateIfNecessary(this._cordexBooleanSettings.BooleanSettings, this.MyCANRectifier.OdConfBooleanSettings);
                // Re-requests the identity strings on each pass until the node has answered once.
                // These strings back the product-name and software-reference descriptions.
                if (this.MyCANRectifier.OdManufacturerHardwareVersion.DidNotReceivedInitialAnswer)
                {
                    this.MyCANRectifier.OdManufacturerHardwareVersion.AskRefresh();
                }
                if (this.MyCANRectifier.OdManufacturerSoftwareVersion.DidNotReceivedInitialAnswer)
                {
                    this.MyCANRectifier.OdManufacturerSoftwareVersion.AskRefresh();
                }
                if (this.MyCANRectifier.OdManufacturerDeviceName.DidNotReceivedInitialAnswer)
                {
                    this.MyCANRectifier.OdManufacturerDeviceName.AskRefresh();
                }
            }
        }

        /// <summary>
        /// Sends command byte 60. Argument 0 stops the module and argument 1 starts it.
        /// </summary>
        public void StartStop(bool mustBeStopped)
        {
            byte[] datas = new byte[8];
            datas[0] = 60;
            if (mustBeStopped)
            {
                datas[1] = 0;
            }
            else
            {
                datas[1] = 1;
            }
            this.MyCANRectifier.CanOpenMgr.RpdoSend(this.MyCANRectifier.MyNodeId, 2, datas);
        }

        /// <summary>
        /// The node's back link is cleared before MyCANRectifier is set to null, because afterwards
        /// the node can no longer be reached through this field.
        /// </summary>
        public void UnlinkWithCANNodeRectifier(NodeRectifierCordex nodeCor)
        {
            this.MyCANRectifier.EquipmentSimpleLink = null;
            this.MyCANRectifier = null;
            this._myRectifier.UnlinkAllElements();
        }

        /// <summary>
        /// Writes the phase into this node's LSS device entry and reports false when the node id
        /// has no entry. There is no null check here; ChangePhaseControl checks MyCANRectifier
        /// first.
        /// </summary>
        public bool SetPhaseNumber(uint newphase)
        {
            if (this.MyCANRectifier.CanOpenMgr.LssMaster.DicoLssDevices.ContainsKey(this.MyCANRectifier.MyNodeId))
            {
                this.MyCANRectifier.CanOpenMgr.LssMaster.DicoLssDevices[this.MyCANRectifier.MyNodeId].CustomId = newphase;
                return true;
            }
            return false;
        }

        private string GetProductName() =>
            this.MyCANRectifier.OdManufacturerDeviceName.GetEntryAsString();

        private string GetSoftwareReference() =>
            this.MyCANRectifier.OdManufacturerSoftwareVersion.GetEntryAsString();

        /// <summary>
        /// Returns "ERROR" when the node has no LSS info.
        /// </summary>
        private string GetSerialNumberText() =>
            (this.MyCANRectifier.InfoCo.LssInfo == null) ? "ERROR" : this.MyCANRectifier.InfoCo.LssInfo.SerialNumber.ToString(StringMgr.TheCultureInfo);

        private string GetNodeIdText() =>
            this.MyCANRectifier.MyNodeIdMulti.ToString(StringMgr.TheCultureInfo);

        private bool IsRectifierFailActive() =>
            this.RectifierFail;

        private bool IsRectifierMinorActive() =>
            this.RectifierMinor;

        private bool IsACFailActive() =>
            this.ACMainsFail;

        private bool IsOverTemperatureActive() =>
            this.OverTemperature;

        /// <summary>
        /// While the AC-fail alarm is active, a module that is off is not reported as remote off.
        /// </summary>
        private bool IsRemoteOffActive() =>
            (this.CordexStatusMode == CordexStatusModes.OdStatusModuleOff) && !this.EaACFail.MyAlarmLiveState.AlarmValue();

        private bool IsCommLostActive() =>
            this.RectCommsLost;

        private bool IsFanFailActive() =>
            this.AnyFanFail;

        private bool IsCurrentLimitActive() =>
            this.RectifierCurrentLimit;

        private bool IsPowerLimitActive() =>
            this.RectifierPowerLimit;

        private string GetOutputCurrentText() =>
            this.MyCANRectifier.OdIout.Value.ToString("F1", StringMgr.TheNumberFormat);

        private object GetOutputCurrentValue() =>
            this.MyCANRectifier.OdIout.Value;

        private string GetOutputVoltageText() =>
            this.MyCANRectifier.OdVout.Value.ToString("F1", StringMgr.TheNumberFormat);

        private object GetOutputVoltageValue() =>
            this.MyCANRectifier.OdVout.Value;

        private string GetPercentLoadingText() =>
            this.MyCANRectifier.OdPercentLoading.Value.ToString("F1", StringMgr.TheNumberFormat);

        private object GetPercentLoadingValue() =>
            this.MyCANRectifier.OdPercentLoading.Value;

        private string GetRectModeText() =>
            this.CordexStatusModeToString(this.CordexStatusMode);

        /// <summary>
        /// Shared by EdRectMode, whose value is text only.
        /// </summary>
        private static object GetNoObject() =>
            null;

        private string GetInputVoltageText() =>
            this.ACInputVoltage.ToString("F1", StringMgr.TheNumberFormat);

        private object GetInputVoltageValue() =>
            this.ACInputVoltage;

        private string GetTemperatureText() =>
            this.MyCANRectifier.OdTamb.Value.ToString("F1", StringMgr.TheNumberFormat);

        private object GetTemperatureValue() =>
            this.MyCANRectifier.OdTamb.Value;

        private string GetPhaseText() =>
            this.GetPhaseNumber().ToString(StringMgr.TheCultureInfo);

        /// <summary>
        /// The phase is returned as a float value, for example 2 becomes 2.0f.
        /// </summary>
        private object GetPhaseValue() =>
            (float) this.GetPhaseNumber();

        /// <summary>
        /// The argument is ignored. Locate state is cleared on every rectifier before it is set for
        /// this one.
        /// </summary>
        private ZalmeMex.Elements.SomeEnum.SetValueCode LocateControl(string value)
        {
            this.ProxyDcCor.ClearLocateRectifiers();
            this.ProxyDcCor.Locate(this._myRectifier.Id);
            return ZalmeMex.Elements.SomeEnum.SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Returns CommandCanceled when no node is linked or the node has no LSS entry. Text that
        /// uint.Parse rejects, such as "abc" or "-1", gives BadArgument.
        /// </summary>
        private ZalmeMex.Elements.SomeEnum.SetValueCode ChangePhaseControl(string value)
        {
            if (this.MyCANRectifier == null)
            {
                return ZalmeMex.Elements.SomeEnum.SetValueCode.CommandCanceled;
            }
            try
            {
                uint phase = uint.Parse(value);
                if (this.SetPhaseNumber(phase))
                {
                    return ZalmeMex.Elements.SomeEnum.SetValueCode.CommandExecuted;
                }
                return ZalmeMex.Elements.SomeEnum.SetValueCode.CommandCanceled;
            }
            catch
            {
                return ZalmeMex.Elements.SomeEnum.SetValueCode.BadArgument;
            }
        }

        /// <summary>
        /// Builds a new array of the phase choices "0" to "3" on every call.
        /// </summary>
        private static string[] GetAvailablePhases() =>
            new string[] { "0", "1", "2", "3" };

        private ZalmeMex.Elements.SomeEnum.SetValueCode TestWriteControl(string value)
        {
            this.MyCANRectifier.OdManufacturerHardwareVersion.Write(Encoding.ASCII.GetBytes(value));
            return ZalmeMex.Elements.SomeEnum.SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Null when the DC system's proxy is not a ProxyDcSystemRectCordex, in which case every
        /// member that uses it would fail.
        /// </summary>
        private ProxyDcSystemRectCordex ProxyDcCor =>
            (this._myRectifier.MyDcSystem.Proxy as ProxyDcSystemRectCordex);

        /// <summary>
        /// Only the low four bits of the status word select the mode. For example, 0x0431 gives 1
        /// (Float), while its 0x400 bit separately sets StatusCurrentLimitEnabled.
        /// </summary>
        public CordexStatusModes CordexStatusMode =>
            ((CordexStatusModes) (this.MyCANRectifier.OdRectStatus.Value & 15));

        /// <summary>
        /// True only in Float, Safe, Battery Test or Equalize mode, and only while communication
        /// has not been lost.
        /// </summary>
        public bool IsActive =>
            (((((this.CordexStatusMode == CordexStatusModes.OdStatusFloatMode) || (this.CordexStatusMode == CordexStatusModes.OdStatusSafeMode)) || ((this.CordexStatusMode == CordexStatusModes.OdStatusBatteryTestMode) || (this.CordexStatusMode == CordexStatusModes.OdStatusEqualizeMode))) && !this.RectCommsLost));

        public float OutputVoltage =>
            this.MyCANRectifier.OdVout.Value;

        public float OutputCurrent =>
            this.MyCANRectifier.OdIout.Value;

        public float OutputPower =>
            this.MyCANRectifier.OdPout.Value;

        public float OutputCurrentMax =>
            this.MyCANRectifier.OdImaxHw.Value;

        public float OutputCurrentMaxNominal =>
            this.MyCANRectifier.OdCurrentLimitNominal.Value;

        public float OutputPowerMax
        {
            get
            {
                return (float) this.MyCANRectifier.OdPmax.Value;
            }
        }

        public float OutputPowerMaxNominal =>
            this.MyCANRectifier.OdPowerLimitNominal.Value;

        public float ACInputVoltage =>
            this.MyCANRectifier.OdVin.Value;

        /// <summary>
        /// Each status flag tests one bit of OdRectStatus, which is the same word whose low nibble
        /// gives CordexStatusMode.
        /// </summary>
        public bool StatusCurrentLimitEnabled =>
            this.ToBool(this.MyCANRectifier.OdRectStatus.Value & 0x400);

        public bool StatusPowerLimitEnabled =>
            this.ToBool(this.MyCANRectifier.OdRectStatus.Value & 0x800);

        public bool StatusFoldBackEnabled =>
            this.ToBool(this.MyCANRectifier.OdRectStatus.Value & 0x4000);

        public bool StatusAlarmChange =>
            this.ToBool(this.MyCANRectifier.OdRectStatus.Value & 0x200);

        public bool StatusLocateModule =>
            this.ToBool(this.MyCANRectifier.OdRectStatus.Value & 0x80);

        public bool StatusChargeCurrent =>
            this.ToBool(this.MyCANRectifier.OdRectStatus.Value & 0x40);

        /// <summary>
        /// The alarm flags from here on test single bits of OdAlarmByte1 to OdAlarmByte4. The
        /// Is...Active alarm rules read several of them.
        /// </summary>
        public bool RectifierMinor =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte1.Value & 1);

        public bool RectifierFail =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte1.Value & 2);

        public bool ACMeterFail =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte1.Value & 4);

        public bool EqualizeActive =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte1.Value & 0x20);

        public bool FanFail1Alarm =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte1.Value & 0x40);

        public bool FanSpeedError =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte1.Value & 0x80);

        public bool LowDCVoltage =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte2.Value & 1);

        public bool HighDCVoltage =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte2.Value & 2);

        public bool RectifierCurrentLimit =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte2.Value & 4);

        public bool RectifierPowerLimit =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte2.Value & 8);

        public bool OverTemperature =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte2.Value & 0x10);

        public bool TemperatureSensorFail =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte2.Value & 0x20);

        public bool SoftStart =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte2.Value & 0x80);

        public bool FanFail2Alarm =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte3.Value & 4);

        /// <summary>
        /// True once the node has not responded for 0x2710 in the unit that
        /// DeviceIsNotRespondingSince uses. It drives the communication alarm and IsActive.
        /// </summary>
        public bool RectCommsLost =>
            this.MyCANRectifier.DeviceIsNotRespondingSince(0x2710);

        public bool OutputFuseOpen =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte4.Value & 1);

        public bool ACMainsFail =>
            this.ToBool(this.MyCANRectifier.OdAlarmByte4.Value & 4);

        /// <summary>
        /// Combines the fan bit in OdAlarmByte1 with the fan bit in OdAlarmByte3.
        /// </summary>
        public bool AnyFanFail =>
            (this.FanFail1Alarm || this.FanFail2Alarm);

        /// <summary>
        /// The minimum current is a percentage of the maximum: a minimum of 10 and a maximum of 50
        /// give 20. A node revision of 0x24 always gives 5, and 15 is used while either limit is
        /// not yet valid.
        /// </summary>
        public int RectifierMinCurrentRatio
        {
            get
            {
                if (this.MyCANRectifier.OdCurrentLimitMinimum.Valid && this.MyCANRectifier.OdCurrentLimitMaximum.Valid)
                {
                    if (this.MyCANRectifier.TheObjDictStdDeviceEntry.OdRevisionNumber.Value == 0x24)
                    {
                        return 5;
                    }
                    return (int) ((100f * this.MyCANRectifier.OdCurrentLimitMinimum.Value) / this.MyCANRectifier.OdCurrentLimitMaximum.Value);
                }
                return 15;
            }
        }

        /// <summary>
        /// The values 0 to 10 match the low nibble of OdRectStatus as cast by CordexStatusMode.
        /// </summary>
        public enum CordexStatusModes
        {
            OdStatusNoMode,
            OdStatusFloatMode,
            OdStatusEqualizeMode,
            OdStatusBatteryTestMode,
            OdStatusSafeMode,
            OdStatusSoftStartMode,
            OdStatusSystemStartDelay,
            OdStatusModuleStartDelay,
            OdStatusModuleOff,
            OdStatusThermalShutdown,
            OdStatusInputShutdown
        }
    }
}
