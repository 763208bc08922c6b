namespace ZalmeMex.EquipmentProxy
{
    using System;
	using ZalmeMex.CanOpen.Nodes;
	using ZalmeMex.Elements;
	using ZalmeMex.Equipments;
	using ZalmeMex.Monitoring;

    /// <summary>
    /// Represents the proxy of a rectifier that can be linked to a CAN Node
    /// </summary>
    public class ProxyRectifierCordex : ProxyEquipment
    {
        #region Cordex Enumerations

        /// <summary>
        /// Cordex Status Modes
        /// </summary>
        public enum CordexStatusModes
        {
            OdStatusNoMode = 0,
            OdStatusFloatMode = 1,
            OdStatusEqualizeMode = 2,
            OdStatusBatteryTestMode = 3,
            OdStatusSafeMode = 4,
            OdStatusSoftStartMode = 5,
            OdStatusSystemStartDelay =6,
            OdStatusModuleStartDelay =7,
            OdStatusModuleOff =8,
            OdStatusThermalShutdown = 9,
            OdStatusInputShutdown = 10
        }

        public CordexStatusModes CordexStatusMode
        {
            get
            {
                // The low 4 bits of the status word hold the mode. Values 11 to 15 have no named
                // member; they reach the default case of CordexStatusModeToString.
                const uint statusMask = 0x0F;
                uint statusvalue = (MyCANRectifier.OdRectStatus.Value & statusMask);
                return (CordexStatusModes)statusvalue;
            }
        }

        private const int MinorAlarmMask = 1;
        private const int FailAlarmMask = 2;
        private const int ACMeterFailMask = 4;
        private const int EqualizeActiveMask = 32;
        private const int FanFail1Mask = 64;
        private const int FanSpeedError1Mask = 128;

        private const int LowDCVoltageMask = 1;
        private const int HighDCVoltageMask = 2;
        private const int CurrentLimitMask = 4;
        private const int PowerLimitMask = 8;
        private const int OvertemperatureMask = 16;
        private const int TempSenseFailMask = 32;

        private const int SoftStartMask = 128;

        private const int FanFail2Mask = 4;


        private const int OutputFuseFailMask = 1;
        private const int ACMainsFailMask = 4;
        private const int OVPShutdownMask = 16;
        private const int ThermalShutdownMask = 32;
        private const int UPFFailMask = 128;

        private const int NoOutputPowerMask = 1;
        private const int StartUpPendingMask = 4;

        private const int OVPShutdownPrimaryHWMask = 4;
        private const int OVPShutdownPrimarySWMask = 8;
        private const int OCPShutdownPrimaryMask = 16;
        private const int PFCOutputVoltageFailMask = 32;
        private const int FanFailShutdownMask = 128;

        private const int ACFoldbackMask = 1;
        private const int NVM_InvalidMask = 2;
        private const int SCICommsLostMask = 4;
        private const int InputFrequencyLowMask = 8;
        private const int InputFrequencyHighMask = 16;

        #endregion

        /// <summary>
        /// Gets the proxy of the DC System containing the rectifier.
        /// </summary>
        /// <value>The proxy DC.</value>
        public ProxyDcSystemCordex ProxyDcCor { get { return MyRectifier.MyDCSystem.ProxyDCSystemCor; } }

        /// <summary>
        /// The rectifier CAN Node
        /// </summary>
        public NodeRectifierCordex MyCANRectifier;

		private readonly CordexBooleanSettings _cordexBooleanSettings;
        /// <summary>
        /// The rectifier
        /// </summary>
        public Rectifier MyRectifier;

        #region Elements

        #region Elements Alarm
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
        #endregion Elements Alarm

        #region Elements Data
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
        #endregion Elements Data

        #region Element Controls
        public ElementControl EcoLocateRect;
        public ElementControl EcoChangePhase;
        #endregion Elements Controls

        #endregion Elements

        #region IsActive :: returns if the rectifier is active for DC Delivery
        /// <summary>
        /// Returns if the rectifier is active for DC Delivery
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public bool IsActive
        {
            get
            {
                // Only float, safe, battery-test and equalize count as delivering DC, and only
                // while the node is still responding.
                return ((CordexStatusMode == CordexStatusModes.OdStatusFloatMode) ||
                    (CordexStatusMode == CordexStatusModes.OdStatusSafeMode) ||
                    (CordexStatusMode == CordexStatusModes.OdStatusBatteryTestMode) ||
                    (CordexStatusMode == CordexStatusModes.OdStatusEqualizeMode)) && (!RectCommsLost);
            }
        }
        #endregion

        #region OutputVoltage :: returns the output voltage of the rectifier.
        public float OutputVoltage { get { return MyCANRectifier.OdVout.Value; } }
        #endregion
        #region OutputCurrent :: returns the current IOut (in A) delivered by the rectifier.
        public float OutputCurrent { get { return MyCANRectifier.OdIout.Value; } }
        #endregion OutputCurrent
        #region OutputPower :: returns the power POut (in W) delivered by the rectifier.
        public float OutputPower {
            get
            {
                return MyCANRectifier.OdPout.Value;
            }
        }
        #endregion

        /// <summary>
        /// Returns the current limit of the module (in A).
        /// </summary>
        /// <value>The output current max.</value>
        public float OutputCurrentMax { get { return MyCANRectifier.OdImaxHW.Value; } }
        /// <summary>
        /// Gets the max nominal output current of the module.
        /// </summary>
        /// <value>The output current max nominal.</value>
        public float OutputCurrentMaxNominal { get { return MyCANRectifier.OdCurrentLimitNominal.Value; } }

        #region OutputPowerMax :: returns the power POut max (in W).
        public float OutputPowerMax {
            get
            {
                return (float)MyCANRectifier.OdPmax.Value;
            }
        }
        #endregion

        #region OutputPowerMaxNominal :: returns the nominal power POut max (in W).
        public float OutputPowerMaxNominal
        {
            get { return MyCANRectifier.OdPowerLimitNominal.Value; } 
        }
        #endregion

        #region ACInputVoltage :: returns the AC voltage of the rectifier.
        public float ACInputVoltage
        { get { return MyCANRectifier.OdVin.Value; } }
        #endregion

        #region StatusCurrentLimitEnabled
        public bool StatusCurrentLimitEnabled { get { return ToBool(MyCANRectifier.OdRectStatus.Value & 0x400); } }
        #endregion

        #region StatusPowerLimitEnabled
        public bool StatusPowerLimitEnabled { get { return ToBool(MyCANRectifier.OdRectStatus.Value & 0x800); } }
        #endregion

        #region StatusFoldBackEnabled
        public bool StatusFoldBackEnabled { get { return ToBool(MyCANRectifier.OdRectStatus.Value & 0x4000); } }
        #endregion

        #region StatusAlarmChange
        public bool StatusAlarmChange { get { return ToBool(MyCANRectifier.OdRectStatus.Value & 0x200); } }
        #endregion

        #region StatusLocateModule
        public bool StatusLocateModule { get { return ToBool(MyCANRectifier.OdRectStatus.Value & 0x80); } }
        #endregion
        #region StatusChargeCurrent
        public bool StatusChargeCurrent { get { return ToBool(MyCANRectifier.OdRectStatus.Value & 0x40); } }
        #endregion

        #region Constructor and Initialisation
        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyRectifierCordex"/> class.
        /// </summary>
        /// <param name="rect">The rectifier associated to the proxy.</param>
        public ProxyRectifierCordex(Rectifier rect)
            : base(rect)
        {
            _cordexBooleanSettings = new CordexBooleanSettings();
            MyRectifier = rect;
            // This value is written to the module by every slow refresh.
            _cordexBooleanSettings.BooleanSettings = 32;
        }


        /// <summary>
        /// Returns the short rectifier description.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string MyShortDescription()
        {
			if (MyCANRectifier != null && (MyCANRectifier.InfoCO != null) && (MyCANRectifier.InfoCO.LssInfo != null))
            {
				// The text is empty until the node and its LSS information exist.
				return "SN" + MyCANRectifier.InfoCO.LssInfo.SerialNumber.ToString(CompasStaticVars.TheCultureInfo);
            }

            return "";
        }


		public string CordexStatusModeToString(CordexStatusModes csm)
		{
			switch (csm)
			{
				case CordexStatusModes.OdStatusNoMode: return "Unknown";
				case CordexStatusModes.OdStatusFloatMode: return "Float";
				case CordexStatusModes.OdStatusEqualizeMode: return "Equalize";
				case CordexStatusModes.OdStatusBatteryTestMode: return "Battery Test";
				case CordexStatusModes.OdStatusSafeMode: return "Safe";
				case CordexStatusModes.OdStatusSoftStartMode: return "Soft Start Mode";
				case CordexStatusModes.OdStatusSystemStartDelay: return "System Start Delay";
				case CordexStatusModes.OdStatusModuleStartDelay: return "Module Start Delay";
				case CordexStatusModes.OdStatusModuleOff: return "Module Off";
				case CordexStatusModes.OdStatusThermalShutdown: return "Thermal Shutdown";
				default:
					return "???";
			}
		}


        #endregion

        #region Tables

        #region InitTableDescription
        public override void InitTableDescription()
        {
			new ElementDescription(BindedEqu, 1, "Product Name", "Product Info", "", () => MyCANRectifier.OdManufacturerDeviceName.GetEntryAsString(), null, "The rectifier product name", SomeEnum.LicOptions.Asset);
            new ElementDescription(BindedEqu, 4, "Software Reference", "Product Info", "", () => MyCANRectifier.OdManufacturerSoftwareVersion.GetEntryAsString(), null, "The rectifier software reference", SomeEnum.LicOptions.Asset);
            new ElementDescription(BindedEqu, 5, "Serial Number", "Product Info", "", () => MyCANRectifier.InfoCO.LssInfo == null ? "ERROR" : MyCANRectifier.InfoCO.LssInfo.SerialNumber.ToString(CompasStaticVars.TheCultureInfo), null,"The rectifier serial number", SomeEnum.LicOptions.Asset);
			new ElementDescription(BindedEqu, 21, "CAN Node Id", "CAN Bus", "", () =>
				{
					// The CAN driver id is shown only when more than one physical channel exists.
					if (CompasMonitoringGlobals.PhysicalCANChannels.Count > 1)
					{
						return "CAN"+MyCANRectifier.CANOpen.CANDriverID+":" +MyCANRectifier.MyNodeId.ToString(CompasStaticVars.TheCultureInfo);
					}
					return MyCANRectifier.MyNodeId.ToString(CompasStaticVars.TheCultureInfo);
				}, null,
				"The CAN Bus Node ID", SomeEnum.LicOptions.Basic);
        }
        #endregion

		public uint GetPhaseNumber()
		{
			if (MyCANRectifier == null || MyCANRectifier.CANOpen == null) return 0;

			// The phase is stored in the LSS master's device table, keyed by node id cast to a
			// byte; a node that is not in the table reports phase 0.
			if (MyCANRectifier.CANOpen.LSSMaster.DicoLssDevices.ContainsKey((byte)MyCANRectifier.MyNodeId))
			{
				return MyCANRectifier.CANOpen.LSSMaster.DicoLssDevices[(byte)MyCANRectifier.MyNodeId].Phase;
			}
			return 0;
		}

		public bool SetPhaseNumber(uint newphase)
		{
			// Unlike GetPhaseNumber, this method does not check for a missing node or CANOpen, so
			// it needs a linked node.
			if (MyCANRectifier.CANOpen.LSSMaster.DicoLssDevices.ContainsKey((byte)MyCANRectifier.MyNodeId))
			{
				MyCANRectifier.CANOpen.LSSMaster.DicoLssDevices[(byte)MyCANRectifier.MyNodeId].Phase = newphase;
				return true;
			}
			return false;
		}



        #region InitTableAlarms
        public override void InitTableAlarm()
        {
            TableAlarm.Clear();
			EaRectifierFail = new ElementAlarm(BindedEqu, 1, "Rectifier Fail", SomeEnum.SeverityType.Major, 0, 0, () => RectifierFail, "The rectifier must be replaced because of a DC Failure.", 10);
			EaRectifierMinor = new ElementAlarm(BindedEqu, 2, "Minor Problem", SomeEnum.SeverityType.Minor, 0, 0, () => RectifierMinor, "There is a minor problem.", 10);
			EaACFail = new ElementAlarm(BindedEqu, 3, "AC Failure", SomeEnum.SeverityType.Major, 0, 0, () => ACMainsFail, "The rectifier is in AC Failure.");
			EaTempError = new ElementAlarm(BindedEqu, 4, "Over Temperature", SomeEnum.SeverityType.Major, 0, 0, () => OverTemperature, "The rectifier is too warm.");
			// Remote off is raised only when the module is off and the AC failure alarm is not
			// active, so an AC failure is not also reported as remote off.
			EaRemoteOff = new ElementAlarm(BindedEqu, 5, "Remote Off", SomeEnum.SeverityType.Warning, 0, 0, () => (CordexStatusMode == CordexStatusModes.OdStatusModuleOff && !EaACFail.MyActivationRules()), "The rectifier is in remote off.", 10);
			EaCommError = new ElementAlarm(BindedEqu, 7, "Communication Error", SomeEnum.SeverityType.Warning, 0, 0, () => RectCommsLost, "The Communication With the rectifier has been lost.");
            // Alarm ids after this point start at 10, because each line pre-increments the
            // counter.
            uint alarmId = 9;
			EaFanError = new ElementAlarm(BindedEqu, ++alarmId, "Fan Error", SomeEnum.SeverityType.Major, 0, 0, () => AnyFanFail, "One or more fans has stopped working");
			new ElementAlarm(BindedEqu, ++alarmId, "Current Limitation", SomeEnum.SeverityType.Warning, 0, 0, () => RectifierCurrentLimit, "The rectifier is in current limit");
			new ElementAlarm(BindedEqu, ++alarmId, "Power Limitation", SomeEnum.SeverityType.Warning, 0, 0, () => RectifierPowerLimit, "The rectifier is in power limit");
        }
        #endregion InitTableAlarm

        #region InitTableData
        public override void InitTableData()
        {
			EdOutputCurrent = new ElementData(BindedEqu, 1, "Output Current", "Output", "", SomeEnum.Unit.Ampere, () => MyCANRectifier.OdIout.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => MyCANRectifier.OdIout.Value, false, "The current delivered by the rectifier");
			EdOutputVoltage = new ElementData(BindedEqu, 3, "Output Voltage", "Output", "", SomeEnum.Unit.Volt, () => MyCANRectifier.OdVout.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => MyCANRectifier.OdVout.Value, false, "The output voltage of the rectifier");
			new ElementData(BindedEqu, 7, "Power Ratio", "Output", "", SomeEnum.Unit.Percent, () => MyCANRectifier.OdPercentLoading.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => MyCANRectifier.OdPercentLoading.Value, false, "This is the ratio power/available power");
			EdRectMode = new ElementData(BindedEqu, 8, "Rectifier Mode", "Mode", "", SomeEnum.Unit.None, () => CordexStatusModeToString(CordexStatusMode), () => null, false, "The internal mode of the rectifier");
			// Data ids after this point start at 11, because each line pre-increments the counter.
			uint dataId = 10;
			EdInputVoltage = new ElementData(BindedEqu, ++dataId, "Input Voltage", "Input", "", SomeEnum.Unit.Volt, () => ACInputVoltage.ToString("F1", CompasStaticVars.TheNumberFormat), () => ACInputVoltage, false, "The rectifier AC Input voltage (For CAN capable rectifiers)", SomeEnum.LicOptions.Asset);
			EdTemperature = new ElementData(BindedEqu, ++dataId, "Temperature", "General", "", SomeEnum.Unit.DegreeCelcius, () => MyCANRectifier.OdTamb.Value.ToString("F1", CompasStaticVars.TheNumberFormat), () => MyCANRectifier.OdTamb.Value, false, "The rectifier temperature (For CAN capable rectifiers)", SomeEnum.LicOptions.Asset);
			new ElementData(BindedEqu, ++dataId, "Phase Number", "General", "", SomeEnum.Unit.None, () => GetPhaseNumber().ToString(CompasStaticVars.TheCultureInfo), () => (float)GetPhaseNumber(), false, "The rectifier Phase - 0 means unconfigured", SomeEnum.LicOptions.Basic);
			EdServiceTime = new ElementData(BindedEqu, ++dataId, "Service Time", "General", "", SomeEnum.Unit.minute, () => MyCANRectifier.OdServiceTime.Value.ToString(CompasStaticVars.TheCultureInfo), () => MyCANRectifier.OdServiceTime.Value, false, "The rectifier total service time, in second (For CAN capable rectifiers)", SomeEnum.LicOptions.Asset);
			EdConvertedEnergy = new ElementData(BindedEqu, ++dataId, "Converted Energy", "General", "", SomeEnum.Unit.kWh, () => MyCANRectifier.OdEnergy.Value.ToString("F2", CompasStaticVars.TheNumberFormat), () => MyCANRectifier.OdEnergy.Value, false, "The total energy converted by the rectifier since the production. (For CAN capable rectifiers)", SomeEnum.LicOptions.Asset);
        }
        #endregion InitTableData

        #region InitTableConfig

        public override void InitTableConfig()
        {
            TableConfig.Clear();
        }
        #endregion


        #region InitTableControl
        public override void InitTableControl()
        {
            TableControl.Clear();
			// Other located rectifiers are cleared first, so only this one is located.
			EcoLocateRect = new ElementControl(BindedEqu, 1, "Locate Rectifier", "Locate", "", (value) => { ProxyDcCor.ClearLocateRectifiers(); ProxyDcCor.Locate(MyRectifier.Id); return SomeEnum.SetValueCode.CommandExecuted; }, "", false, null);

			EcoChangePhase = new ElementControl(BindedEqu, 5, "Change Phase Number", "Phase", "", value =>
			{
				try
				{
					if (MyCANRectifier == null) return SomeEnum.SetValueCode.CommandCanceled;
					try
					{
						// Only the listed values 0 to 3 are offered, but any unsigned number that
						// parses is stored.
						uint phasenumber = uint.Parse(value);
						if (SetPhaseNumber(phasenumber))
						{
							return SomeEnum.SetValueCode.CommandExecuted;
						}
						return SomeEnum.SetValueCode.CommandCanceled;
					}
					catch { }
					return SomeEnum.SetValueCode.BadArgument;
				}
				catch
				{
					return SomeEnum.SetValueCode.BadArgument;
				}
			}, 
			"", true, () => GetPhaseNumber().ToString(CompasStaticVars.TheCultureInfo))
			{
				MyECType = SomeEnum.ECType.Custom,
				MyGetArrayOfAvailableArguments = () => new[] {"0", "1", "2", "3"}
			};
        }
        #endregion
        #endregion
        #region Links and Refresh
        #region LinkWithCANNodeRectifier()
        /// <summary>
        /// Links this instance to a specified CAN Node.
        /// </summary>
        /// <param name="nodeCor">The node cor.</param>
        public void LinkWithCANNodeRectifier(NodeRectifierCordex nodeCor)
        {
            MyCANRectifier = nodeCor;
            MyCANRectifier.EquipmentSimpleLink = MyRectifier;
            // The tables are rebuilt only after the node is set, because their getters read it.
            MyRectifier.InitTableAll();
        }
        #endregion LinkWithCANNodeRectifier()

        /// <summary>
        /// Unlinks this instance with a specified CAN Node.
        /// </summary>
        /// <param name="nodeCor">The node cor.</param>
        public void UnlinkWithCANNodeRectifier(NodeRectifierCordex nodeCor)
        {
            // The node is unlinked before the tables are cleared.
            MyCANRectifier.EquipmentSimpleLink = null;
            MyCANRectifier = null;
            MyRectifier.ClearAllTable();
        }



        public void RefreshPresence()
        {
            if (MyCANRectifier != null)
            {
                MyRectifier.Present = MyCANRectifier.IsAvailable;
            }
            else
            {
                MyRectifier.Present = false;
            }
        }

        private int _counterAlarmRefresh = 0;
        public uint moduleDelay = 0;
        public override void RefreshSlow()
        {
            // Presence is refreshed first. The lines after it use MyCANRectifier without checking
            // it, so this method needs a linked node.
            RefreshPresence();

            // update settings that can be
            CanOpenNode.CheckAndUpdateIfNecessary(ProxyDcCor.SysModel.MyConfigVbus.Float25, MyCANRectifier.OdConfFloatVoltage);
            CanOpenNode.CheckAndUpdateIfNecessary(ProxyDcCor.SysModel.MyConfigBoost.EqualizeVoltage, MyCANRectifier.OdConfEqualizeVoltage);
            // The battery-test voltage given to the module is one below the configured end
            // voltage.
            CanOpenNode.CheckAndUpdateIfNecessary(ProxyDcCor.SysModel.MyConfigTestBat.EndVoltage - 1, MyCANRectifier.OdConfBatteryTestVoltage);
            CanOpenNode.CheckAndUpdateIfNecessary(ProxyDcCor.SysModel.MyConfigVbus.CordexSafeVoltage, MyCANRectifier.OdConfSafeModeVoltage);
            CanOpenNode.CheckAndUpdateIfNecessary(60f, MyCANRectifier.OdConfOvpLevel);
            CanOpenNode.CheckAndUpdateIfNecessary(ProxyDcCor.SysModel.MyConfigVbus.ExtraLow, MyCANRectifier.OdConfLowOutputVoltageAlarm);
            CanOpenNode.CheckAndUpdateIfNecessary(ProxyDcCor.SysModel.MyConfigVbus.ExtraHigh, MyCANRectifier.OdConfHighOutputVoltageAlarm);
            // This module's own delay, moduleDelay, is added to the system start delay.
            CanOpenNode.CheckAndUpdateIfNecessary(ProxyDcCor.SysModel.CordexSystemStartDelay + moduleDelay, MyCANRectifier.OdConfSystemStartDelay);

            // The alarm vector is requested on the first slow refresh and then on every tenth one.
            if ((_counterAlarmRefresh % 10) == 0)
            {
                AskAlarmVectorRefresh();
            }
            _counterAlarmRefresh++;

            var mustbestopped = ProxyDcCor.RectifierWithIdMustBeRemoteOff(MyRectifier.Id);
            // A start or stop command is sent only when the module's reported mode differs from
            // what the DC system requires, so the command is not repeated on every refresh.
            if ((CordexStatusMode != CordexStatusModes.OdStatusModuleOff) && (mustbestopped != false))
            {
                StartStop(true);
            }
            else if ((CordexStatusMode == CordexStatusModes.OdStatusModuleOff) && (mustbestopped == false))
            {
                StartStop(false);
            }

            // The offset is corrected only when the node reports a valid value above 0.1; anything
            // within 0.1 is left as it is.
            if (MyCANRectifier.OdLoadShare.Valid && (Math.Abs(MyCANRectifier.OdLoadShare.Value) > 0.1))
            {
                ProxyDcCor.DebugMsg("Clearing loadshare offset of rectifier " + MyRectifier.Id.ToString(CompasStaticVars.TheCultureInfo));
                bool reverse = false;
            	float realoffset = MyCANRectifier.OdLoadShare.Value;
                // Marking the value invalid stops the next slow refresh from starting a second
                // correction while this one is still being sent; AskRefresh at the end makes it
                // valid again once the node answers.
                MyCANRectifier.OdLoadShare.Valid = false; // avoid sending multiple offset commands while setting it down to zero
                {

                    // A negative offset is stepped back first and cleared after the steps; a
                    // positive offset is cleared before the steps.
                    if (realoffset < 0) // for negatives loadshare offsets, be sure to go to 0 at last
                    {
                        reverse = true;
                    }
                    else
                    {
                        ClearLoadshareOffset();
                    }
                    // Each pass sends one voltage adjustment of at most 0.1 in magnitude, and
                    // there are at most 21 passes. For example, an offset of 0.35 gives steps of
                    // 0.1, 0.1, 0.1 and then a last step of about 0.05.
                    for (int retries = 0; (Math.Abs(realoffset) > 0) && (retries <= 20); retries++)
                    {
                        float tomake = realoffset;
                        // Float subtraction can leave a small remainder such as 0.0499999; the
                        // else branch sends that remainder as it is and sets the offset to exactly
                        // zero, which ends the loop.
                        if (Math.Abs(tomake) > 0.1f)
                        {
                            if (tomake < 0)
                            {
                                tomake = -0.1f;
                            }
                            else
                            {
                                tomake = 0.1f;
                            }

                            realoffset -= tomake;
                        }
                        else
                        {
                            realoffset = 0;
                        }
                        // AdjustVoltage sends nothing for zero, so a remainder of exactly zero
                        // costs no frame.
                        AdjustVoltage(tomake);
                    }
                    if (reverse == true)
                    {
                        ClearLoadshareOffset();
                    }
                    // Reads the offset again so the next slow refresh works from the value the
                    // node now reports.
                    MyCANRectifier.OdLoadShare.AskRefresh();
                }
            }

			// check if ccc offset needs to be fixed
			CheckCccOffset();


			// These are the fixed boolean settings set in the constructor.
			CanOpenNode.CheckAndUpdateIfNecessary(_cordexBooleanSettings.BooleanSettings, MyCANRectifier.OdConfBooleanSettings);

            // Identification strings are requested again until they first arrive, but only while
            // no segmented transfer is busy on the node.
            if (MyCANRectifier.OdManufacturerHardwareVersion.DidNotReceivedInitialAnswer && (MyCANRectifier.BusyOdEntSegmented == null))
            {
                MyCANRectifier.OdManufacturerHardwareVersion.AskRefresh();
            }
            if (MyCANRectifier.OdManufacturerSoftwareVersion.DidNotReceivedInitialAnswer && (MyCANRectifier.BusyOdEntSegmented == null))
            {
                MyCANRectifier.OdManufacturerSoftwareVersion.AskRefresh();
            }
            if (MyCANRectifier.OdManufacturerDeviceName.DidNotReceivedInitialAnswer && (MyCANRectifier.BusyOdEntSegmented == null))
            {
                MyCANRectifier.OdManufacturerDeviceName.AskRefresh();
            }
        }
        #endregion

        #region Rectifier commands

        /// <summary>
        /// Asks the alarm vector refresh.
        /// </summary>
        public void AskAlarmVectorRefresh()
        {
            var msg = new byte[]{0x45, 0, 0, 0, 0, 0, 0, 0};
            // All module commands go as 8-byte frames on RPDO 2 of this node. The first byte
            // selects the command and the second carries its argument.
            MyCANRectifier.CANOpen.RpdoSend(MyCANRectifier.MyNodeId, 2, msg);
        }

        /// <summary>
        /// Adjusts the voltage.
        /// </summary>
        /// <param name="offsetAdjustement">The offset adjustement.</param>
        public void AdjustVoltage(float offsetAdjustement)
        {
            if (offsetAdjustement != 0)
            {
                // The offset is sent in hundredths as one byte; for example, 0.1 becomes 10 and
                // -0.1 becomes 246 after the byte cast. The value has to stay small enough to fit
                // in one signed byte.
                var msg = new byte[] {1, (byte) (offsetAdjustement*100), 0, 0, 0, 0, 0, 0};
                MyCANRectifier.CANOpen.RpdoSend(MyCANRectifier.MyNodeId, 2, msg);
            }
        }

        /// <summary>
        /// Adjusts the ccc voltage.
        /// </summary>
        /// <param name="offsetAdjustement">The offset adjustement.</param>
        public void AdjustcccVoltage(int offsetAdjustement)
        {
            if (offsetAdjustement != 0)
            {
                var msg = new byte[] { 2, (byte)offsetAdjustement, 0, 0, 0, 0, 0, 0 };
                MyCANRectifier.CANOpen.RpdoSend(MyCANRectifier.MyNodeId, 2, msg);
            }
        }

        /// <summary>
        /// Clears the loadshare offset.
        /// </summary>
        public void ClearLoadshareOffset()
        {
            var msg = new byte[] { 67, 0, 0, 0, 0, 0, 0, 0 };
			MyCANRectifier.CANOpen.RpdoSend(MyCANRectifier.MyNodeId, 2, msg);
        }

        /// <summary>
        /// Locates this instance.
        /// </summary>
        public void Locate()
        {
            var msg = new byte[] {63, 0, 0, 0, 0, 0, 0, 0};
			MyCANRectifier.CANOpen.RpdoSend(MyCANRectifier.MyNodeId, 2, msg);
        }

        /// <summary>
        /// Starts or stops the rectifier.
        /// </summary>
        /// <param name="mustBeStopped">if set to <c>true</c> [must be stopped].</param>
        public void StartStop(bool mustBeStopped)
        {
            var msg = new byte[] { 60 ,0, 0, 0, 0, 0, 0, 0};
            if (mustBeStopped)
            {
                // A second byte of 0 stops the module and 1 starts it.
                msg[1] = 0;
            }
            else
            {
                msg[1] = 1;
            }
			MyCANRectifier.CANOpen.RpdoSend(MyCANRectifier.MyNodeId, 2, msg);
        }

        /// <summary>
        /// Changes the mode.
        /// </summary>
        /// <param name="dcmode">The mode.</param>
        public void ChangeMode(SomeEnum.DCMode dcmode)
        {
            var msg = new byte[] { 62, 0, 0, 0, 0, 0, 0, 0 };
            // Any mode not listed here sends nothing.
            if (dcmode == SomeEnum.DCMode.Float)
            {
                msg[1] = 0;
            }
            else if (dcmode == SomeEnum.DCMode.Equalize)
            {
                msg[1] = 1;
            }
            else if (dcmode == SomeEnum.DCMode.BatteryTest)
            {
                msg[1] = 2;
            }
            else if (dcmode == SomeEnum.DCMode.Safe)
            {
                msg[1] = 3;
            }
            else
            {
                return;
            }

			MyCANRectifier.CANOpen.RpdoSend(MyCANRectifier.MyNodeId, 2, msg);
		}

        #endregion

        public void CheckCccOffset()
        {
            if (!MyCANRectifier.OdChargeCurrentControl.UpdateReceived)
            {
                return;
            }
            // The difference is the system's accumulated charge-current offset minus the value
            // this module last reported. For example, 250 accumulated against 30 reported gives
            // 220.
            int ccc = ProxyDcCor.AccumulatedOffsetCcc - (int)MyCANRectifier.OdChargeCurrentControl.Value;
            // UpdateReceived is cleared only when a correction is sent, so a module already in
            // step keeps being compared on every refresh.
            if (Math.Abs(ccc) >= 1)
            {
                FixCccOffset(ccc);
                // Clearing the flag means no new correction starts until the module reports a
                // fresh value.
                MyCANRectifier.OdChargeCurrentControl.UpdateReceived = false;
            }
        }

		public void FixCccOffset(int cccOffsetDifference)
		{
			// Perform 10 steps maximum to fix offset
			for (var retries = 0U; Math.Abs(cccOffsetDifference) > 1 && retries < 10; retries++)
			{
				// With at most 10 steps of 100, a difference above 1000 is only partly corrected
				// in one call. For example, 220 becomes steps of 100, 100 and 20.
				var stepToMake = cccOffsetDifference;
				// ccc step must be at most 100 each time, so send set cccVolt multiple times if ccc offset is high
				if (Math.Abs(stepToMake) > 100)
				{
					if (stepToMake < 0)
					{
						stepToMake = -(100);
					}
					else
					{
						stepToMake = (100);
					}

					cccOffsetDifference -= stepToMake;
				}
				else
				{
					cccOffsetDifference = 0;
				}

				// AdjustcccVoltage casts the step to a byte, so a negative step goes out as its
				// two's complement; for example, -100 is sent as 156.
				AdjustcccVoltage(stepToMake);
			}
		}

        #region Alarms
        public bool ToBool(uint a) { return (a != 0); }
        /// <summary>
        /// Gets a value indicating whether [rectifier minor].
        /// </summary>
        /// <value><c>true</c> if [rectifier minor]; otherwise, <c>false</c>.</value>
        public bool RectifierMinor { get { return ToBool(MyCANRectifier.OdAlarmByte1.Value & MinorAlarmMask); } }

        /// <summary>
        /// Gets a value indicating whether [rectifier fail].
        /// </summary>
        /// <value><c>true</c> if [rectifier fail]; otherwise, <c>false</c>.</value>
        public bool RectifierFail { get { return ToBool(MyCANRectifier.OdAlarmByte1.Value & FailAlarmMask); } }

        /// <summary>
        /// Gets a value indicating whether [AC meter fail].
        /// </summary>
        /// <value><c>true</c> if [AC meter fail]; otherwise, <c>false</c>.</value>
        public bool ACMeterFail { get { return ToBool(MyCANRectifier.OdAlarmByte1.Value & ACMeterFailMask); } }

        /// <summary>
        /// Gets a value indicating whether [equalize active].
        /// </summary>
        /// <value><c>true</c> if [equalize active]; otherwise, <c>false</c>.</value>
        public bool EqualizeActive { get { return ToBool(MyCANRectifier.OdAlarmByte1.Value & EqualizeActiveMask); } }

        /// <summary>
        /// Gets a value indicating whether [fan fail1] alarm.
        /// </summary>
        /// <value><c>true</c> if [fan fail1] alarm; otherwise, <c>false</c>.</value>
        public bool FanFail1Alarm { get { return ToBool(MyCANRectifier.OdAlarmByte1.Value & FanFail1Mask); } }

        /// <summary>
        /// Gets a value indicating whether [fan low speed error].
        /// </summary>
        /// <value><c>true</c> if [fan low speed error]; otherwise, <c>false</c>.</value>
        public bool FanSpeedError { get { return ToBool(MyCANRectifier.OdAlarmByte1.Value & FanSpeedError1Mask); } }

        /// <summary>
        /// Gets a value indicating whether [low DC voltage].
        /// </summary>
        /// <value><c>true</c> if [low DC voltage]; otherwise, <c>false</c>.</value>
        public bool LowDCVoltage { get { return ToBool(MyCANRectifier.OdAlarmByte2.Value & LowDCVoltageMask); } }

        /// <summary>
        /// Gets a value indicating whether [high DC voltage].
        /// </summary>
        /// <value><c>true</c> if [high DC voltage]; otherwise, <c>false</c>.</value>
        public bool HighDCVoltage { get { return ToBool(MyCANRectifier.OdAlarmByte2.Value & HighDCVoltageMask); } }

        /// <summary>
        /// Gets a value indicating whether [rectifier current limit].
        /// </summary>
        /// <value><c>true</c> if [rectifier current limit]; otherwise, <c>false</c>.</value>
        public bool RectifierCurrentLimit { get { return ToBool(MyCANRectifier.OdAlarmByte2.Value & CurrentLimitMask); } }

        /// <summary>
        /// Gets a value indicating whether [rectifier power limit].
        /// </summary>
        /// <value><c>true</c> if [rectifier power limit]; otherwise, <c>false</c>.</value>
        public bool RectifierPowerLimit { get { return ToBool(MyCANRectifier.OdAlarmByte2.Value & PowerLimitMask); } }

        /// <summary>
        /// Gets a value indicating whether [over temperature].
        /// </summary>
        /// <value><c>true</c> if [over temperature]; otherwise, <c>false</c>.</value>
        public bool OverTemperature { get { return ToBool(MyCANRectifier.OdAlarmByte2.Value & OvertemperatureMask); } }

        /// <summary>
        /// Gets a value indicating whether [temperature sensor fail].
        /// </summary>
        /// <value><c>true</c> if [temperature sensor fail]; otherwise, <c>false</c>.</value>
        public bool TemperatureSensorFail { get { return ToBool(MyCANRectifier.OdAlarmByte2.Value & TempSenseFailMask); } }

        /// <summary>
        /// Gets a value indicating whether [soft start].
        /// </summary>
        /// <value><c>true</c> if [soft start]; otherwise, <c>false</c>.</value>
        public bool SoftStart { get { return ToBool(MyCANRectifier.OdAlarmByte2.Value & SoftStartMask); } }

        /// <summary>
        /// Gets a value indicating whether [fan fail2] alarm.
        /// </summary>
        /// <value><c>true</c> if [fan fail2] alarm; otherwise, <c>false</c>.</value>
        public bool FanFail2Alarm { get { return ToBool(MyCANRectifier.OdAlarmByte3.Value & FanFail2Mask); } }


        /// <summary>
        /// Gets a value indicating whether [rect comms lost].
        /// </summary>
        /// <value><c>true</c> if [rect comms lost]; otherwise, <c>false</c>.</value>
        public bool RectCommsLost
        {
            get
            {
                // Communication counts as lost after 10000 with no response from the node.
                return MyCANRectifier.DeviceIsNotRespondingSince(10000);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [output fuse open].
        /// </summary>
        /// <value><c>true</c> if [output fuse open]; otherwise, <c>false</c>.</value>
        public bool OutputFuseOpen { get { return ToBool(MyCANRectifier.OdAlarmByte4.Value & OutputFuseFailMask); } }

        /// <summary>
        /// Gets a value indicating whether [AC mains fail].
        /// </summary>
        /// <value><c>true</c> if [AC mains fail]; otherwise, <c>false</c>.</value>
        public bool ACMainsFail { get { return ToBool(MyCANRectifier.OdAlarmByte4.Value & ACMainsFailMask); } }

        /// <summary>
        /// Gets a value indicating whether [OVP shutdown].
        /// </summary>
        /// <value><c>true</c> if [OVP shutdown]; otherwise, <c>false</c>.</value>
        public bool OVPShutdown { get { return ToBool(MyCANRectifier.OdAlarmByte4.Value & OVPShutdownMask); } }

        /// <summary>
        /// Gets a value indicating whether [thermal shutdown].
        /// </summary>
        /// <value><c>true</c> if [thermal shutdown]; otherwise, <c>false</c>.</value>
        public bool ThermalShutdown { get { return ToBool(MyCANRectifier.OdAlarmByte4.Value & ThermalShutdownMask); } }

        /// <summary>
        /// Gets a value indicating whether UPF fail.
        /// </summary>
        /// <value><c>true</c> if UPF Fail; otherwise, <c>false</c>.</value>
        public bool UPFFail { get { return ToBool(MyCANRectifier.OdAlarmByte4.Value & UPFFailMask); } }

        /// <summary>
        /// Gets a value indicating whether [no output power].
        /// </summary>
        /// <value><c>true</c> if [no output power]; otherwise, <c>false</c>.</value>
        public bool NoOutputPower { get { return ToBool(MyCANRectifier.OdAlarmByte5.Value & NoOutputPowerMask); } }

        /// <summary>
        /// Gets a value indicating whether [startup pending].
        /// </summary>
        /// <value><c>true</c> if [startup pending]; otherwise, <c>false</c>.</value>
        public bool StartupPending { get { return ToBool(MyCANRectifier.OdAlarmByte5.Value & StartUpPendingMask); } }


        /// <summary>
        /// Gets a value indicating whether [OVP shutdown primary hardware].
        /// </summary>
        /// <value><c>true</c> if [OVP shutdown primary HW]; otherwise, <c>false</c>.</value>
        public bool OVPShutdownPrimaryHW { get { return ToBool(MyCANRectifier.OdAlarmByte6.Value & OVPShutdownPrimaryHWMask); } }

        /// <summary>
        /// Gets a value indicating whether [OVP shutdown primary software].
        /// </summary>
        /// <value><c>true</c> if [OVP shutdown primary software]; otherwise, <c>false</c>.</value>
        public bool OVPShutdownPrimarySW { get { return ToBool(MyCANRectifier.OdAlarmByte6.Value & OVPShutdownPrimarySWMask); } }

        /// <summary>
        /// Gets a value indicating whether [OCP shutdown primary].
        /// </summary>
        /// <value><c>true</c> if [OCP shutdown primary]; otherwise, <c>false</c>.</value>
        public bool OCPShutdownPrimary { get { return ToBool(MyCANRectifier.OdAlarmByte6.Value & OCPShutdownPrimaryMask); } }

        /// <summary>
        /// Gets a value indicating whether [PFC output voltage fail].
        /// </summary>
        /// <value><c>true</c> if [PFC output voltage fail]; otherwise, <c>false</c>.</value>
        public bool PFCOutputVoltageFail { get { return ToBool(MyCANRectifier.OdAlarmByte6.Value & PFCOutputVoltageFailMask); } }

        /// <summary>
        /// Gets a value indicating whether [fan fail shutdown].
        /// </summary>
        /// <value><c>true</c> if [fan fail shutdown]; otherwise, <c>false</c>.</value>
        public bool FanFailShutdown { get { return ToBool(MyCANRectifier.OdAlarmByte6.Value & FanFailShutdownMask); } }


        /// <summary>
        /// Gets a value indicating whether [acfoldback].
        /// </summary>
        /// <value><c>true</c> if [acfoldback]; otherwise, <c>false</c>.</value>
        public bool ACFoldback { get { return ToBool(MyCANRectifier.OdAlarmByte7.Value & ACFoldbackMask); } }

        /// <summary>
        /// Gets a value indicating whether [NVM_ invalid].
        /// </summary>
        /// <value><c>true</c> if [NVM_ invalid]; otherwise, <c>false</c>.</value>
        public bool NVM_Invalid { get { return ToBool(MyCANRectifier.OdAlarmByte7.Value & NVM_InvalidMask); } }

        /// <summary>
        /// Gets a value indicating whether [SCI comms lost].
        /// </summary>
        /// <value><c>true</c> if [SCI comms lost]; otherwise, <c>false</c>.</value>
        public bool SCICommsLost { get { return ToBool(MyCANRectifier.OdAlarmByte7.Value & SCICommsLostMask); } }

        /// <summary>
        /// Gets a value indicating whether [input frequency low shutdown].
        /// </summary>
        /// <value><c>true</c> if [input frequency low shutdown]; otherwise, <c>false</c>.</value>
        public bool InputFrequencyLowShutdown { get { return ToBool(MyCANRectifier.OdAlarmByte7.Value & InputFrequencyLowMask); } }

        /// <summary>
        /// Gets a value indicating whether [input frequency high shutdown].
        /// </summary>
        /// <value><c>true</c> if [input frequency high shutdown]; otherwise, <c>false</c>.</value>
        public bool InputFrequencyHighShutdown { get { return ToBool(MyCANRectifier.OdAlarmByte7.Value & InputFrequencyHighMask); } }

        /// <summary>
        /// Gets a value indicating whether [any fan fail].
        /// </summary>
        /// <value><c>true</c> if [any fan fail]; otherwise, <c>false</c>.</value>
        public bool AnyFanFail { get { return FanFail1Alarm || FanFail2Alarm; } }

        /// <summary>
        /// Gets the rectifier minimum current ratio.
        /// </summary>
        /// <value>The rectifier minimum current ratio.</value>
        public int RectifierMinCurrentRatio
        {
            get
            {
                if (MyCANRectifier.OdCurrentLimitMinimum.Valid && MyCANRectifier.OdCurrentLimitMaximum.Valid)
                {

					// Nodes reporting revision 0x24 always get a ratio of 5, whatever their
					// limits.
					if (MyCANRectifier.TheObjDictStdDeviceEntry.OdRevisionNumber.Value == 0x24)
					{
						return 5;
					}
                    // This is the minimum current limit as a whole-number percentage of the
                    // maximum. For example, 6 and 40 give 15.
                    return (int)((100f * MyCANRectifier.OdCurrentLimitMinimum.Value) / MyCANRectifier.OdCurrentLimitMaximum.Value);
                }
                // If either limit has not yet been received, 15 is returned.
                return 15;
            }
        }
        #endregion
    }
}
