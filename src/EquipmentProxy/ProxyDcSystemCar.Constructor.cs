/*
 * Sets up the default state of a DC power system proxy, picks the system and rectifier models from
 * the detected MCU model, and sends commands to the MCU controller nodes by writing values to
 * their CANopen object entries. The constructor seeds every field with defaults, and InitConfig
 * later replaces the system model and related flags according to McuModel. For the MCU_1X6 model
 * InitConfig reads MyNodeMcuMaster.CfgValue, so the master node must be set before InitConfig runs
 * on that model. The command methods, the alarm predicates (which use each alarm's current state
 * as hysteresis), the LVD node id list and the slave registration all share the master node, the
 * slave list and the configured thresholds.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using System.Diagnostics;
using ZalmeMex.Elements;
using ZalmeMex.Models;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.TimeLib;
using ZalmeMex.Registration;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.EquipmentBase;
#endregion

namespace ZalmeMex.EquipmentProxy
{
	using CStr = ZalmeMex.Strings.CStr;

	public partial class ProxyDcSystemCar : ProxyDcSystem
	{
		#region Constructors

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ProxyDcSystemCar(DcSystem dcsyt)
		: base(dcsyt)
        {
			MyNodesMcuSlave = new List<NodeMcu>();

            // Starting system model; InitConfig replaces it for each recognised MCU model and
            // leaves it unchanged for any model that no branch matches.
            _sysModel = DcSystemModel.DcSystem4X850W;

            _rectifierModelDefinedConfig = "AUTODETECT";
            _numberOfRackWithMcu = 1;
            _numberRectMaxTotal = 6;
            NumberRectMaxByRack = 6;
            // The previous and current present-rectifier counts both start at the per-rack maximum
            // of 6.
            _numberRectPresentPrevious = 6;
            _numberRectPresent = 6;
            _lastBatTestDischargedCapacity = new EntryFloat(null, "DischCap", "F2");
            _lastBatTestDischargedCapacityAh = new EntryFloat(null, "DischCapAh", "F2");
            _lastBatTestFinalVoltage = new EntryFloat(null, "DischFinalVolt", "F1");
            _lastBatteryTestDuration = new EntryFloat(null, "BattDuration", "F2");


            // Previous-test entries sit beside the last-test entries above, so both the latest and
            // the earlier battery test results can be held at once.
            _previousBatTestDischargedCapacity = new EntryFloat(null, "PrevDischCap", "F2");
            _previousBatTestDischargedCapacityAh = new EntryFloat(null, "PrevDischCapAh", "F2");
            _previousBatTestFinalVoltage = new EntryFloat(null, "PrevDischFinalVolt", "F1");
            _previousBatteryTestDuration = new EntryFloat(null, "PrevBattDuration", "F2");
            TheBatteryVar = new BatteryVar();
            TheBatteryPredefinedConfigurations = new BatteryPredefinedConfigurations();



            // Ambient defaults used by the temperature alarm methods below: with a high limit of
            // 50 and a hysteresis of 2, the high alarm sets above 50 and clears only once the
            // reading falls to 48 or below.
            _temperatureAmbient = 25.0f;
            _temperatureAmbientConfLow = -5.0f;
            _temperatureAmbientConfHigh = 50.0f;
            _temperatureAmbientConfHysteresis = 2.0f;
            _maxHumidity = 80.0f;


            _phase1Voltage = new EntryFloat(null, "Phase1", "F1");
            _phase2Voltage = new EntryFloat(null, "Phase2", "F1");
            _phase3Voltage = new EntryFloat(null, "Phase3", "F1");


            _phase123LowLimit = new EntFloatCf(null, "PhaseLow", 180.0f, 0.0f, 240.0f, "F1");
            _phase123HighLimit = new EntFloatCf(null, "PhaseHigh", 250.0f, 80.0f, 600.0f, "F1");
            _phase123Hysteresis = new EntFloatCf(null, "PhaseHyst", 5.0f, 0.0f, 40.0f, "F1");

            // All eleven inputs start as normally closed.
            _input1IsNC = new EntBoolCf(true);
            _input2IsNC = new EntBoolCf(true);
            _input3IsNC = new EntBoolCf(true);
            _input4IsNC = new EntBoolCf(true);
            _input5IsNC = new EntBoolCf(true);
            _input6IsNC = new EntBoolCf(true);
            _input7IsNC = new EntBoolCf(true);
            _input8IsNC = new EntBoolCf(true);
            _input9IsNC = new EntBoolCf(true);
            _input10IsNC = new EntBoolCf(true);
            _input11IsNC = new EntBoolCf(true);

            ListAutomaticRectifierOffId = new List<uint>();
            ListForcedRectifierOffId = new List<uint>();
            ListRectifierDeclared = new List<uint>();
            ListRectifierRescueBranchDeclared = new List<uint>();
            ProxyOptions = new Options();
            _electronicNodeIdList = new List<uint>();
            // A DateTime of tick zero is the earliest representable value and marks that no
            // battery test start has been recorded.
            BatteryTestStartTime = new DateTime(0);
            PlcConditionForcedRemoteOff = true;
            ListEmpty = new List<uint>();
            ListForcedOffRectifierWithCondition = new List<uint>();

            // Both mains-fail timestamps start at the current cached tick, so start and end
            // coincide until a real mains failure is seen.
            _tickstampLastMainsFailStart = CompasStaticVars.CachedTickCount;
            _tickstampLastMainsFailEnd = CompasStaticVars.CachedTickCount;

            // Three wait timers: 10 s for battery integration, 30 s before switching off and 5 s
            // before switching on.
            _waitTimeoutBatteryIntegration = new WaitForTicks(TimeSpan.FromSeconds(10));

            _waitToSetOff = new WaitForTicks(TimeSpan.FromSeconds(30));
            _waitToSetOn = new WaitForTicks(TimeSpan.FromSeconds(5));

            _rand = new Random();

                _rescueBranchDisconnectionAllowed = true;
            // DCsyst and dcsyt are the same object, so the next two lines both act on the wrapped
            // system: it is marked present and set to be removed automatically when absent.
            DCsyst = dcsyt;
			DCsyst.Present = true;
			dcsyt.AutoRemoveIfAbsent = true;
            NeedToDetectRectifierModel = true;

            // The phase evaluators get no default expression, while the ones below default to
            // "False" and the remote-off condition defaults to "True".
            _evalAcPhase1Voltage = new ExpressionEvalEqu(BindedEqu);
            _evalAcPhase2Voltage = new ExpressionEvalEqu(BindedEqu);
            _evalAcPhase3Voltage = new ExpressionEvalEqu(BindedEqu);

            _smartRectOffCondition = new ExpressionEvalEqu(BindedEqu, "False");

            EvalDryAlarm1 = new ExpressionEvalEqu(BindedEqu, "False");
            EvalDryAlarm2 = new ExpressionEvalEqu(BindedEqu, "False");
            EvalDryAlarm3 = new ExpressionEvalEqu(BindedEqu, "False");
            EvalDryAlarm4 = new ExpressionEvalEqu(BindedEqu, "False");

            EvalCmd1 = new ExpressionEvalEqu(BindedEqu, "False");
            EvalPld1 = new ExpressionEvalEqu(BindedEqu, "False");
            
            EvalRemoteOffCondition = new ExpressionEvalEqu(BindedEqu, "True");


            _applicationCounterTimeout = new EntIntCfK(BindedEqu, "ApplicationTimeout", -1, -1, 3600);
        }

		#endregion

        #region Command Management

        // Return FALSE if battery is not allowed to be tested
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CmdStartBattTest(BatTestOptions batTestOptions)
        {
            // Refuses the test when too few minutes have passed since the last AC failure ended:
            // with a configured minimum of 60 and 30 minutes elapsed, it logs a cancel event,
            // writes nothing to the MCU and returns false.
            if (_minutesSinceLastAcFailEnd < _sysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes)
            {
                MyDcSystem.AddEvent(new ElementEvent(0, CStr.Event.BatteryTestCancelNotEnoughTimeSinceLastAC, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SeverityType.None, EventType.Information));
                return false;
            }

            // The chosen option is recorded before the write. The MCU receives 1 for all
            // batteries, 16 for battery 1 or 32 for battery 2. Any other option writes nothing but
            // still logs the request and returns true.
            lastBatTestOptions = batTestOptions;
            switch (batTestOptions)
            {
                case BatTestOptions.BatAll:
                    MyNodeMcuMaster.CoStartBatteryTest.Write(1);
                    break;
                case BatTestOptions.Bat1:
                    MyNodeMcuMaster.CoStartBatteryTest.Write(16);
                    break;
                case BatTestOptions.Bat2:
                    MyNodeMcuMaster.CoStartBatteryTest.Write(32);
                    break;
            }

            MyDcSystem.AddEvent(new ElementEvent(0, CStr.Event.BatteryTestRequested, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SeverityType.None, EventType.Information));
            return true;
        }


        /// <summary>
        /// Uses the same codes as CmdStartBattTest (1, 16, 32) on the force entry, but skips the
        /// minimum-time-since-AC-failure check and always returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CmdForceBattTest(BatTestOptions batTestOptions)
        {
            lastBatTestOptions = batTestOptions;

            switch (batTestOptions)
            {
                case BatTestOptions.BatAll:
                    MyNodeMcuMaster.CoForceBatteryTest.Write(1);
                    break;
                case BatTestOptions.Bat1:
                    MyNodeMcuMaster.CoForceBatteryTest.Write(16);
                    break;
                case BatTestOptions.Bat2:
                    MyNodeMcuMaster.CoForceBatteryTest.Write(32);
                    break;
            }
            MyDcSystem.AddEvent(new ElementEvent(0, CStr.Event.BatteryTestRequested, CStr.DcSyst.Battery, CStr.DcSyst.BatteryTest, SeverityType.None, EventType.Information));
            return true;
        }


        /// <summary>
        /// A single write of 1 to the entry is the whole command; the result of the write is not
        /// checked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CmdBackToFloat()
        {
            MyNodeMcuMaster.CoReturnFloatMode.Write(1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CmdStartBoost()
        {
            MyNodeMcuMaster.CoStartBoost.Write(1);
        }


        /// <summary>
        /// Returns false only when the write throws; the exception is logged. The write's own
        /// return value is ignored.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CmdSaveConfig()
        {
            try
            {
            MyNodeMcuMaster.CoSaveConfig.Write(1);
                return true;
            }
            catch (Exception ex)
            {
                CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
                return false;
            }
        }




        /// <summary>
        /// Returns true whenever there is nothing to do (null alarm or null entry) and also after
        /// an exception. Otherwise it returns the result of CheckAndUpdateIfNecessary, called with
        /// the alarm's relay number cast to uint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool WriteAlarmRelayIfPossibleAndNecessary(OdEntUInt anOd, ElementAlarm anEa)
		{
			try
			{
				if (anEa != null)
				{
					if (anOd != null)
					{
						return CanOpenNode.CheckAndUpdateIfNecessary((uint)anEa.RelayNumber, anOd);
					}
					else
					{
						return true;
					}
				}
				else
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				CompasMonitoringGlobals.Debug.DebugStringsExceptions.AddException(ex);
				return true;
			}
		}

        /// <summary>
        /// Does nothing when no master node is set; otherwise it writes 1 to trigger the reset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CmdResetCompas()
        {
            if (MyNodeMcuMaster == null)
                return;

            MyNodeMcuMaster.CoResetCompas.Write(1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CmdResetBatCurrentIntegration()
        {
            if (MyNodeMcuMaster == null)
                return;

            MyNodeMcuMaster.CoResetBatCurrentIntegration.Write(1);
        }

        /// <summary>
        /// The current state is copied into the previous state before both are reset to
        /// NeverTested. The second string is handled only when multiple strings are supported. This
        /// local reset happens even when no master node exists, and then no write is sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CmdResetLastBatTestState()
        {
            _myPreviousBatteryTestState = _myBatteryTestState;
            _myBatteryTestState = SomeEnum.BatteryTestState.NeverTested;
            if (ProxyOptions.SupportMultipleString)
            {
                _myPreviousBatteryTestState2 = _myBatteryTestState2;
                _myBatteryTestState2 = SomeEnum.BatteryTestState.NeverTested;
            }

            if (MyNodeMcuMaster == null)
                return;

            MyNodeMcuMaster.CoResetLastBatTestState.Write(1);
        }

        /// <summary>
        /// The value is passed to the MCU unchanged; the call is skipped when no master node is
        /// set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CmdSetCounterDig4(uint value)
        {
            if (MyNodeMcuMaster == null)
                return;

            MyNodeMcuMaster.CoSetCounterDig4.Write(value);
        }



        /// <summary>
        /// The master is always corrected. On MCU3048M6 the slaves are also corrected, one per
        /// extra battery string: with 2 strings only slave 0 is corrected, with 3 or more slaves 0
        /// and 1 are. Exceptions from the slave writes are swallowed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CmdCorrectIbatOffset()
        {
            if (MyNodeMcuMaster == null)
                return;

            MyNodeMcuMaster.CoCorrectIBatOffset.Write(1);


            if (McuModel == PellaNors.MCU3048M6)
            {
                try
                {
                    if (TheBatteryVar.NumberOfString > 1 && MyNodesMcuSlave.Count >= 1)
                        MyNodesMcuSlave[0].CoCorrectIBatOffset.Write(1);

                    if (TheBatteryVar.NumberOfString > 2 && MyNodesMcuSlave.Count >= 2)
                        MyNodesMcuSlave[1].CoCorrectIBatOffset.Write(1);
                }
                catch
                {
                }
            }


        }





		/// <summary>
		/// Must run after McuModel and the master node are known. ProxyOptions is initialised
		/// first, then the battery defaults are reset, then the model chain below sets the
		/// rectifier model and system model.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InitConfig()
		{
            ProxyOptions.Init(McuModel, MyNodeMcuMaster);

			TheBatteryVar.Current = 0.0f;
			TheBatteryVar.Temperature = 25.0f;
			TheBatteryVar.MustOpenLvd = false;
			TheBatteryVar.MustUnlockLvd = true;

            // ManageRemoteWithAnalog is set true for most models and false for MCU30110M6. The
            // MCU3048M6, 0948 family, Adio12Mcu, MCU300Vdc and null branches leave it at its
            // current value.
            if (McuModel == PellaNors.MCU1848M6)
            {
                TheRectifierModel = Models.RectifierModel.CAR1848TN;
                _sysModel = DcSystemModel.DcSystem6X1800W;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.MCU_1X6)
            {
                // On this controller CfgValue 1 selects the 24 V rectifier; any other value
                // selects the 48 V one.
                if (MyNodeMcuMaster.CfgValue == 1)
                {
                    TheRectifierModel = Models.RectifierModel.CAR24V;
                    _sysModel = DcSystemModel.DcSystem6X1500W24V;
                }
                else
                {
                    TheRectifierModel = Models.RectifierModel.CAR1848TN;
                    _sysModel = DcSystemModel.DcSystem6X1800W;
                }

                ManageRemoteWithAnalog = true;

            }
			else if(McuModel  == PellaNors.MCU3048M6)
			{
				TheRectifierModel = Models.RectifierModel.CAR2648TN;
                _sysModel = DcSystemModel.DcSystem6X2600W;

                if (MyNodeMcuMaster != null)
                {
                    // On this model (and on Adio12Mcu below) the number of analog rectifier
                    // currents on the master is set to zero.
                    MyNodeMcuMaster.SetNumberOfAnalogRectifierCurrent(0);
                }
			}
			else if(McuModel  == PellaNors.MCU1848M3)
			{
				TheRectifierModel = Models.RectifierModel.CAR1848TN;
                _sysModel = DcSystemModel.DcSystem3X1800W;
                ManageRemoteWithAnalog = true;
			}
			else if(McuModel  == PellaNors.MCU_1X6M3)
			{
				TheRectifierModel = Models.RectifierModel.CAR1848TN;
                _sysModel = DcSystemModel.DcSystem3X1800W;
                ManageRemoteWithAnalog = true;
			}
			else if(McuModel == PellaNors.MCU30110M6)
			{
				TheRectifierModel = Models.RectifierModel.CAR_3KW110V;
                _sysModel = DcSystemModel.DcSystem6X3Kw110V;
                ManageRemoteWithAnalog = false;
			}
            else if (McuModel == PellaNors.MCU3096)
            {
                TheRectifierModel = Models.RectifierModel.CAR_3KW96V;
                _sysModel = DcSystemModel.DcSystem6X3Kw96V;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.MCU0024)
            {
                TheRectifierModel = Models.RectifierModel.CAR24V;
                _sysModel = DcSystemModel.DcSystem6X1500W24V;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.MCU0948M4 || McuModel == PellaNors.MCU0948Dw || McuModel == PellaNors.MCU0948M4NG)
            {
                TheRectifierModel = Models.RectifierModel.CAR0948TN;
                _sysModel = DcSystemModel.DcSystem4X850W;
            }
            else if (McuModel == PellaNors.MCU0548M4)
            {
                TheRectifierModel = Models.RectifierModel.CAR0548TN;
                _sysModel = DcSystemModel.DcSystem4X500W;
                ManageRemoteWithAnalog = true;
            }
            else if ((McuModel == PellaNors.MCU0348M4) || (McuModel == PellaNors.MCU0348M4NG))
            {
                TheRectifierModel = Models.RectifierModel.ECOR0348TN;
                _sysModel = DcSystemModel.DcSystem250W;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.MCU30125)
            {
                TheRectifierModel = Models.RectifierModel.CAR_3KW110V;
                _sysModel = DcSystemModel.DcSystem6X3Kw125V;
                ManageRemoteWithAnalog = true;
            }
            else if (McuModel == PellaNors.Adio12Mcu)
            {
                TheRectifierModel = Models.RectifierModel.CAR1048TN;
                _sysModel = DcSystemModel.DcSystem4X850W;
                if (MyNodeMcuMaster != null)
                {
                    MyNodeMcuMaster.SetNumberOfAnalogRectifierCurrent(0);
                }
            }
            else if (McuModel == PellaNors.MCU300Vdc)
            {
                // MCU300Vdc sets no rectifier model. It disables rescue-branch disconnection,
                // stops the bound equipment from being removed when absent, and switches the
                // model's battery test to the time-based type.
                _sysModel = DcSystemModel.DcSystem6X3Kw300V;
                _rescueBranchDisconnectionAllowed = false;
                BindedEqu.AutoRemoveIfAbsent = false;
                _sysModel.MyConfigTestBat.TestType = Elements.SomeEnum.BatteryTestType.Time;
            }
            else if (McuModel == null)
            {
                // default to CAR24
                _sysModel = DcSystemModel.DcSystem6X1500W24V;

                // A licence holding this option overrides the 24 V default chosen just above.
                if (CompasMonitoringGlobals.MyLicense.HasOption(LicInfo.Beldatia))
                {
                    _sysModel = DcSystemModel.DcSystem3X1500W53Vto120V;
                }

            }

        }


        #region Ea Detection Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AmbientTemperatureHighAlarm()
        {
            // Readings at or below -50 count as a sensor fault (see AmbientTemperatureSenseError),
            // so no high alarm is raised for them.
            if (_temperatureAmbient <= -50.0f)                                     
                return false;

            if (_temperatureAmbient > _temperatureAmbientConfHigh)
                return true;

            // arriving high to temp-hyst
            if (Ea21AmbientTemperatureHigh.IsOn && _temperatureAmbient > (_temperatureAmbientConfHigh - _temperatureAmbientConfHysteresis))
                return true;

            return false;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AmbientTemperatureLowAlarm()
        {
            // Same sensor-fault cut-off as the high alarm, so a failed sensor never reports a low
            // temperature.
            if (_temperatureAmbient <= -50f)
                return false;

            if (_temperatureAmbient < _temperatureAmbientConfLow)
                return true;

            // arriving low to temp+hyst
            if (Ea22AmbientTemperatureLow.IsOn && _temperatureAmbient < (_temperatureAmbientConfLow + _temperatureAmbientConfHysteresis))
                return true;

            return false;
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AmbientTemperatureSenseError()
        {
            // The -50 threshold is the same cut-off that suppresses both temperature alarms.
            if (_temperatureAmbient <= -50.0f)
                return true;

            return false;

        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HumidityRelAlarm()
        {
            // Alarm 1 if humidity high
            if (_humidity > _maxHumidity)
                return true;

            if (Ea24HumidityOutOfRange.IsOn && _humidity > (_maxHumidity - 2.0f))
                return true;

            // Alarm 1 if humidity low
            if (_humidity < _minHumidity)
                return true;

            if (Ea24HumidityOutOfRange.IsOn && _humidity < (_minHumidity + 2.0f))
                return true;

            return false;
        }




		#endregion


		#region Instance methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLvdNodeIdString() 
		{ 
			// Joins the ids with commas in the culture from CompasStaticVars; an empty list gives
			// an empty string. For example, the list [121, 123] gives "121,123".
			string s = "";
			for (int i = 0; i < _electronicNodeIdList.Count; i++)
			{
				if (i > 0)
				{
					s += ",";
				}
				
				s += _electronicNodeIdList[i].ToString(CompasStaticVars.TheCultureInfo);
			}
			return s;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SetValueCode SetLvdNodeIdString(string nodeString) 
		{
			// A null or empty string clears the list and counts as success.
			if (string.IsNullOrEmpty(nodeString))
			{
				_electronicNodeIdList.Clear();
				return SetValueCode.Ok;
			}

			string[] stringParts = nodeString.Split(new char[] { ',' });
			List<uint> tempList = new List<uint>();
			
			for (int i = 0; i < stringParts.Length; i++)
			{
				uint tmp = 0;
				// Each part must parse within the bounds 121 and 124. A single bad part rejects
				// the whole string and leaves the current list untouched, because results go to a
				// temporary list first.
				if (SomeFunctions.TryParseAndWriteUInt(stringParts[i], ref tmp, 121u, 124u))
				{
					tempList.Add(tmp);
				}
				else
				{
					return SetValueCode.BadArgument;
				}
			}

			// The list is sorted before it replaces the current one, so "123,121" is stored as
			// [121, 123]. Duplicates are kept.
			tempList.Sort();
			_electronicNodeIdList = tempList;
			
			return SetValueCode.Ok;
		}

		
		
		#endregion
		
		
		#region MCU Base management

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddMcuSlave(NodeMcu nodeSlave)
		{
			// The slave is linked to the DC system and flagged as a slave before its tables are
			// added.
			nodeSlave.EquipmentSimpleLink = MyDcSystem;
			MyNodesMcuSlave.Add(nodeSlave);
			nodeSlave.IsAssignedAsSlave = true;

			// Table indexes are taken after the add, as count + 1: the first slave gets index 2,
			// the second gets 3.
			AddMcuSlaveDataTable((uint)(MyNodesMcuSlave.Count + 1));
			AddMcuSlaveConfigTable((uint)(MyNodesMcuSlave.Count + 1));
			AddMcuSlaveDescriptionTable((uint)(MyNodesMcuSlave.Count + 1));

			// On these three models the slave's analog rectifier current count is set to zero,
			// matching what InitConfig does for the master on MCU3048M6.
			if (McuModel == PellaNors.MCU30110M6 || McuModel == PellaNors.MCU3096 || McuModel == PellaNors.MCU3048M6)
			{
				nodeSlave.SetNumberOfAnalogRectifierCurrent(0);
			}

            // Each rack, the master's plus one per slave, holds NumberRectMaxByRack rectifiers.
            // With FirstRectNodeId 10, 6 per rack and one slave, the result is 9 + 6 × 2 = 21.
            // LastRectNodeId is only ever raised, never lowered.
            uint calculatedLastRectNodeId = ((MyDcSystem.FirstRectNodeId - 1) + NumberRectMaxByRack * (1 + (uint)MyNodesMcuSlave.Count ));
            if (MyDcSystem.LastRectNodeId < calculatedLastRectNodeId)
                MyDcSystem.LastRectNodeId = calculatedLastRectNodeId;
		}


		#endregion MCU management
		
		
		#region Instance methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RectifierWithIdMustBeRemoteOff(uint rectId)
		{
		    // With smart rectifier control on, the automatic off list decides; otherwise the list
		    // of rectifiers forced off by condition decides.
		    if (_smartRectOn)
			    return ListAutomaticRectifierOffId.Contains(rectId);
		    else
			    return ListForcedOffRectifierWithCondition.Contains(rectId);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SendHeartBeats()
        {
			// Heartbeats are sent only in MCU mode. The master's write result is not checked; each
			// slave that fails to write is logged, and the loop goes on to the next slave.
			if (!ProxyOptions.ModeWithMcu)
				return;

			MyNodeMcuMaster.CoHeartbeatCompas.Write(1);
            
			foreach (NodeMcu nodeSlave in MyNodesMcuSlave)
            {
				bool b = nodeSlave.CoHeartbeatCompas.Write(1);
				if(b == false)
				{
					CompasMonitoringGlobals.Debug.DebugStrings.AddString("Cannot send MCU slave heartbeat");
				}
			}

		}



		
		#endregion


		#endregion



	}
}
