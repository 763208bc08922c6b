/*
 * Models a DC power system of the Cordex type as one part of a proxy class. It holds the running
 * state for rectifier counts, battery integration and test results, AC phase voltages, alarms, and
 * the configuration, data and control elements. The constructor starts in safe DC mode, creates
 * expression evaluators tied to the bound equipment, copies the rectifier node id range from the
 * matching manual CAN configuration, logs a cold-start event, and then builds the tables. Adio10
 * MCU nodes are registered through AddOrUpdateNodeUcc, which links their elements to the
 * equipment. The forced-off rectifier list is stored as a comma-separated string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Features.Strings;
using ZalmeMex.Models;
using System.Web;
using System.Xml.Serialization;
using ZalmeMex.CanOpen;
using System.ComponentModel.Design;
using System.Drawing.Design;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Monitoring;
using ZalmeMex.TimeLib;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using ZalmeMex.EquipmentBase;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    public partial class ProxyDcSystemCordex : ProxyDcSystemWithDcMode
    {

        #region [ "Variables" ]
        public DcSystemModel SysModel = DcSystemModel.DcSystem6X4Kw48VAlpha;

        private float _dcSystemLoad;
        private float _dcSystemLoadNominal;

        public uint RelayVector;

        public Output TheOutput;
        public Battery TheBattery;

        public float RectNominalCurrentMax;
        /// <summary>
        /// Starts at 1000000 while the maximum starts at 0, which is the usual seed for a running
        /// minimum and a running maximum.
        /// </summary>
        public float RectNominalCurrentMin = 1000000;
        private float _averageOutputVoltage;

        private uint _numberRectPresent;
        private uint _numberRectPresentPrevious;
        private uint _numberRectAbsent;
        private uint _numberRectActive;
        private uint _numberRectActivePrevious;
        private uint _numberRectACFail;
        private uint _numberRectDCFail;
        private uint _numberRectRemoteOff;
        private uint _numberRectOvt;
        private uint _numberRectComFail;
        private uint _numberRectMinorAlarm;
        private uint _numberRectFanFail;
        private uint _numberRectInCurrentLimitation;
        private uint _numberRectInPowerLimitation;
        private uint _numberRectEfficiencyOptimised;
        private int _rectifierMaxOfMinCurrentRatio = 10;


        private float _actualBatteryCurrentIntegrationAMinutes;
        private float _actualBatteryCurrentIntegrationAh;

        private float _lastBatTestDischargedCapacity;
        private float _lastBatTestDischargedCapacityAh;
        private float _lastBatTestFinalVoltage;

        private float _previousBatTestDischargedCapacity;
        private float _previousBatTestDischargedCapacityAh;
        private float _previousBatTestFinalVoltage;

        private float _batteryRemainingCapacity;

        private float _calculatedMinutesAutonomy;

        private float _phase1Voltage;
        private float _phase2Voltage;
        private float _phase3Voltage;
        private float _averageACMainsVoltage;
        /// <summary>
        /// Default AC phase limits: 180 for low and 250 for high. The 5 is the hysteresis band that
        /// goes with them.
        /// </summary>
        private float _phase123LowLimit = 180f;
        private float _phase123HighLimit = 250f;
        private float _phase123Hysteresis = 5f;

        public uint ConfMinimalNumberOfRectifiers;

        private ExpressionEvalEqu _evalBusVoltage;
        private ExpressionEvalEqu _evalBatCurrent;
        private ExpressionEvalEqu _evalBatTemperature;

        //List of Node Adio10Mcu managing by DcSystem
        public Dictionary<uint, NodeExtensionAdio10Mcu> MyUccNodesMcus = new Dictionary<uint, NodeExtensionAdio10Mcu>();
        //List of rectifiers id that are off by emulator
        public List<uint> ListAutomaticRectifierOffId = new List<uint>();
        //List of rectifiers that must be forced off by user input
        public List<uint> ListForcedRectifierOffId = new List<uint>();

        //Alarms
        public ElementAlarm Ea01DCBusExtraLow;
        public ElementAlarm Ea02DCBusLow;
        public ElementAlarm Ea03DcBusHigh;
        public ElementAlarm Ea04DcBusExtraHigh;
        public ElementAlarm Ea05BusVoltageSenseFailure;

        public ElementAlarm Ea06MainsFailure;
        public ElementAlarm Ea07PartialMainsFailure;
        public ElementAlarm Ea08MainsLow;
        public ElementAlarm Ea09MainsHigh;

        public ElementAlarm Ea10OneRectifierFailure;
        public ElementAlarm Ea11MoreThanOneRectifierFailure;
        public ElementAlarm Ea12MissingRectifiers;

        public ElementAlarm Ea13BatteryLastTestFailed;
        public ElementAlarm Ea14BatteryOnDischarge;
        public ElementAlarm Ea15HighStringFloatCurrent;
        public ElementAlarm Ea16BatterySmartCapacityLow;
        public ElementAlarm Ea17LvdOpened;
        public ElementAlarm Ea18BatteryTemperatureHigh;
        public ElementAlarm Ea19BatteryTemperatureLow;
        public ElementAlarm Ea20BatteryTemperatureSensorFailure;

        //ElementData
        private ElementData _edBusVoltage;
        private ElementData _edBatteryCurrent;
        private ElementData _edTempBat;
        private ElementData EdBatteryChargeCapacity;
        private ElementData EdCalculatedAutonomy;
        private ElementData EdBatteryCurrentIntegrationAh;
        private ElementData EdEfficiencyOptimizedNumberOfRectifier;

        //ElementConfig
        private ElementConfig _ecDCBusVotageAt25;
        private ElementConfig _ecDCBusVoltageExtraLow;
        private ElementConfig _ecDCBusVoltageExtraLowHyst;
        private ElementConfig _ecDCBusVoltageLow;
        private ElementConfig _ecDCBusVoltageLowHyst;
        private ElementConfig _ecDCBusVoltageHigh;
        private ElementConfig _ecDCBusVoltageHighHyst;
        private ElementConfig _ecDCBusVoltageExtraHigh;
        private ElementConfig _ecDCBusVoltageExtraHighHyst;

        private ElementConfig _ecTemperatureCompensationSlope;
        private ElementConfig _ecMaximumPositiveTemperatureCompensation;
        private ElementConfig _ecMaximumNegativeTemperatureCompensation;
        private ElementConfig _ecMinimalNumberOfPresentRectifiers;
        private ElementConfig _ecForcedRemoteOffRectifiers;
        private ElementConfig _ecBatteryChargeCurrentLimit;
        private ElementConfig _ecBatteryStringCapacity;
        private ElementConfig _ecBatteryTemperatureLow;
        private ElementConfig _ecBatteryTemperatureHigh;
        private ElementConfig _ecBatteryTemperatureHysteresis;
        private ElementConfig _ecMinimalCurrentForDischargingAlarm;
        private ElementConfig _ecCurrentHysteresisForDischargingAlarm;

        private ElementConfig _ecEqualizeAutomatic;
        private ElementConfig _ecEqualizeActivationLowVoltage;
        private ElementConfig _ecEqualizeTerminationVoltage;
        private ElementConfig _ecEqualizeTerminationCurrent;
        private ElementConfig _ecEqualizeTerminationTime;

        private ElementConfig _ecBatteryTestEndVoltage;
        private ElementConfig _ecBatteryTestDischargeRatio;
        private ElementConfig _ecBatteryTestInterval;
        private ElementConfig _ecBatteryTestRegulatedDischargeCurrent;
        private ElementConfig _ecBatteryTestMinimalDischargeCurrent;
        private ElementConfig _ecBatteryTestTimeOut;
        private ElementConfig _ecBatteryTestRequiredMinutesWithoutMainsFailure;
        private ElementConfig _ecBatteryTestScheduler;

        private ElementConfig _ecSafeVoltage;

        //ElementControl
        public ElementControl EcoBackToFloat;
        public ElementControl EcoStartBattTest;
        public ElementControl EcoForceBattTest;
        public ElementControl EcoStartBoostMode;
        public ElementControl EcoLocatePhase;
        private ElementControl _ecoResetLastBatTestState;

        public bool BatteryCurrentIsValid;
        public bool BusVoltageIsValid;
        public bool BatteryTemperatureIsValid;

        private LoadShareState _loadShareState;
        /// <summary>
        /// A 20-second wait used for the load-share logic.
        /// </summary>
        private WaitForTicks _waitTickLoadShare = new WaitForTicks(TimeSpan.FromSeconds(20));
        private int counterRegulVbus = 0;
        private float _minutesSinceLastAcFailBegin;
        private float _minutesSinceLastAcFailEnd;
        private int _counterCurrentLimitation;

        private ElementBatteryCurrentAnalyser _tempEBatCurAnalyser;
        /// <summary>
        /// A 30-second wait used for the battery current integration.
        /// </summary>
        private WaitForTicks _waitTimeoutBatteryIntegration = new WaitForTicks(TimeSpan.FromSeconds(30));


        //Smart rectifier usage specific stuff
        private int _counterSetoff;
        private int _counterSeton;
        private ExpressionEvalEqu _smartRectOffCondition;
        private uint _redudantRectifiers = 1;
        private uint _maxPowerUsage = 85;
        private bool _smartRectOn;
        /// <summary>
        /// The smart-rectifier waits are not symmetric: 31 seconds before switching a rectifier
        /// off, 5 seconds before switching one on.
        /// </summary>
        private WaitForTicks _waitToSetOff = new WaitForTicks(TimeSpan.FromSeconds(31));
        private WaitForTicks _waitToSetOn = new WaitForTicks(TimeSpan.FromSeconds(5));
        private readonly Random _rand = new Random();
        public int AccumulatedOffsetCcc;

        #endregion

        #region [ "Properties" ]

        /// <summary>
        /// Returns 0 when no test end has been recorded (the field still holds DateTime.MinValue).
        /// Otherwise it returns the fractional days since that time, measured from the cached
        /// clock. For example, a test that ended 36 hours ago gives 1.5.
        /// </summary>
        private float DaysSinceLastBatteryTestEnd
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_timeLastBatTestEnd != DateTime.MinValue)
                    return (float)(CompasStaticVars.CachedNow - _timeLastBatTestEnd).TotalDays;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Works the same way as DaysSinceLastBatteryTestEnd, but for the last equalize end. An
        /// unset time gives 0, and an end 12 hours ago gives 0.5.
        /// </summary>
        private float DaysSinceLastEqualiseEnd
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (_timeLastEqualizeEnd != DateTime.MinValue)
                    return (float)(CompasStaticVars.CachedNow - _timeLastEqualizeEnd).TotalDays;
                else
                    return 0;
            }
        }

        #endregion

        #region [Some help functions]

        /// <summary>
        /// Adds up Capacity over every battery string of the DC system. No strings gives 0, and
        /// strings of 100 and 150 give 250.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private float GetTotalBatteryCapacity()
        {
            float res = 0;
            foreach (BatteryString batteryString in MyDcSystem.DicoOfBattery.Values)
            {
                res += batteryString.ProxyBs.Capacity;
            }
            return res;
        }

        /// <summary>
        /// Writes the capacity only when the system has exactly one battery string and returns
        /// whether it did. With zero or several strings, nothing changes and the result is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SetTotalBatteryCapacityIfOnlyOne(float capacity)
        {
            try
            {
                if (MyDcSystem.DicoOfBattery.Count == 1)
                {
                    // Uses the dictionary key 1, not the first entry. If the only string is stored
                    // under another key, the indexer throws and the catch returns false. The cast
                    // to uint drops the fraction, so 99.7 is stored as 99.
                    MyDcSystem.DicoOfBattery[1].ProxyBs.Capacity = (uint)capacity;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                // Any exception from the lookup or the setter is swallowed and reported as false.
                return false;
            }
        }

        #endregion

        #region [Constructor - Add node]

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProxyDcSystemCordex(DcSystem dcsystem)
            : base(dcsystem)
        {
            // The proxy starts in safe mode before any evaluator or table is set up.
            MyDCMode = DCMode.Safe;
            _evalBusVoltage = new ExpressionEvalEqu(BindedEqu);
            _evalBatCurrent = new ExpressionEvalEqu(BindedEqu);
            _evalBatTemperature = new ExpressionEvalEqu(BindedEqu);
            // Unlike the other three evaluators, this one gets the expression "false" up front.
            _smartRectOffCondition = new ExpressionEvalEqu(BindedEqu, "false");

            // Scans the manual CAN configurations for the one whose DCSystemID matches this
            // system. Only the first match is used, because of the break. If none match, the node
            // id range is not touched here.
            foreach (DCSystemCANManualConfig conf in CompasMonitoringGlobals.Devices.MySystemDefinition.DcSystManualConfigs)
            {
                if (conf.DCSystemID == dcsystem.Id)
                {
                    MyDcSystem.FirstRectNodeId = conf.RectStartID;
                    MyDcSystem.LastRectNodeId = conf.RectEndID;
                    break;
                }
            }

            // Records a major cold-start event for the bound equipment each time a proxy is
            // constructed.
            this.BindedEqu.AddEvent(new ElementEvent(0, CStr.Event.DCSystemStarted, CStr._site.Controller, null
                        , SeverityType.Major, EventType.ColdStart));

            // InitVodDC runs before InitTableAll, so whatever it prepares is in place when the
            // tables are built.
            InitVodDC();
            MyDcSystem.InitTableAll();
        }

        /// <param name="number">Number is 0,1,2 and +</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddOrUpdateNodeUcc(uint number, NodeExtensionAdio10Mcu nd)
        {
            // If the number is already registered, the old node's elements are first unlinked from
            // the equipment and then the entry is removed. This keeps the old node's elements from
            // staying linked after the replacement.
            if (MyUccNodesMcus.ContainsKey(number))
            {
                LinkableElements Lelements = this.GetDcLinkableElements(number);
                if (Lelements != null)
                    Lelements.UnlinkWithEquipment(this.BindedEqu);
                MyUccNodesMcus.Remove(number);
            }

            // After the removal above, this check always passes, so the new node is always added.
            if (!MyUccNodesMcus.ContainsKey(number))
            {
                // The new node is linked to the DC system and added to the dictionary before
                // GetDcLinkableElements is called. That method only finds nodes already in the
                // dictionary and returns null otherwise.
                nd.EquipmentSimpleLink = MyDcSystem;

                MyUccNodesMcus.Add(number, nd);
                LinkableElements Lelements = this.GetDcLinkableElements(number);
                if (Lelements != null)
                    Lelements.LinkWithEquipment(this.BindedEqu);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LinkableElements GetDcLinkableElements(uint adio10Number)
        {
            // Returns null for an unregistered number, and both callers then skip linking.
            if (MyUccNodesMcus.ContainsKey(adio10Number))
            {
                // Each parameter is derived from the zero-based number. Number 0 gives the display
                // index 1, the value 30 and 201 three times. Number 1 gives 2, 40 and 251, and
                // number 2 gives 3, 50 and 301.
                return MyUccNodesMcus[adio10Number].GetLinkableElementsForDcSystem(MyDcSystem, adio10Number + 1, StrPtrWithParams.New(CStr.DcSyst.AdioX, adio10Number + 1), 30 + (adio10Number * 10), (adio10Number * 50) + 201, (adio10Number * 50) + 201, (adio10Number * 50) + 201);
            }

            return null;
        } //private LinkableElements GetDcLinkableElements(uint adio10Number)


        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ListForcedRectifierIdToString()
        {
            // Joins the ids in list order, with a comma between them and none at the start or end.
            // The list 3, 7, 12 becomes "3,7,12", and an empty list becomes "".
            string output = "";
            foreach (uint id in ListForcedRectifierOffId)
            {
                if (output != "")
                    output += ",";

                output += id.ToString(CompasStaticVars.TheCultureInfo);
            }

            return output;
        }

        //-----------------------------------------------------------------------
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ListForcedRectifierIdFromString(string value)
        {
            // The list is replaced before the input is checked, so a null or empty string clears
            // every forced-off rectifier.
            ListForcedRectifierOffId = new List<uint>();
            if (string.IsNullOrEmpty(value))
                return;

            string[] ids = value.Split(',');
            if (ids.Length == 0)
                return;

            for (int i = 0; i < ids.Length; i++)
            {
                uint id = 0;
                // Empty pieces, such as the gap in "4,,9", are skipped. Any piece that
                // TryParseAndWriteUInt rejects (it is called with the bounds 1 and 100) is dropped
                // without an error.
                if (ids[i] != "" && SomeFunctions.TryParseAndWriteUInt(ids[i], ref id, 1, 100))
                    ListForcedRectifierOffId.Add(id);
            }
            // Sorting puts the ids in ascending order, so "9,4" gives 4, 9 when both are accepted.
            // Duplicates are not removed, so "5,5" keeps both entries.
            ListForcedRectifierOffId.Sort();
        }
        #endregion

        #region [ InitTableDescription ]

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableDescription()
        {
            MyDcSystem.AddStandardEquipmentDescriptionReference(1, 2, "Cordex");
        }

        #endregion

        #region [ InitTableAlarm ]

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableAlarm()
        {
            // Each alarm gets a numeric id, a name and a group, a severity, a number, the
            // condition method and a help text. Some calls also pass a null and a final number.
            // The conditions are only handed over here and are evaluated later by the alarm
            // itself.
            Ea01DCBusExtraLow = new ElementAlarm(BindedEqu, 1, CStr.DcSyst.DCBusExtraLow, CStr.DcSyst.DCBus, SeverityType.Major, 1
                , IsDcBusExtraLow, "The bus voltage is extra low ");

            Ea02DCBusLow = new ElementAlarm(BindedEqu, 2, CStr.DcSyst.DCBusLow, CStr.DcSyst.DCBus, SeverityType.Minor, 2,
                IsDcBusLow, "The bus voltage is low");

            Ea03DcBusHigh = new ElementAlarm(BindedEqu, 3, CStr.DcSyst.DCBusHigh, CStr.DcSyst.DCBus, SeverityType.Minor, 2,
                IsDcBusHigh, "The bus voltage is high");

            Ea04DcBusExtraHigh = new ElementAlarm(BindedEqu, 4, CStr.DcSyst.DCBusExtraHigh, CStr.DcSyst.DCBus, SeverityType.Major, 1,
                IsDcBusExtraHigh, "The bus voltage is extra high");

            // This overload takes an extra null before the severity and a trailing value (4 here,
            // and 10 or 5 for some of the alarms below).
            Ea05BusVoltageSenseFailure = new ElementAlarm(BindedEqu, 5, CStr.DcSyst.DCBusVoltageSenseFailure, CStr.DcSyst.DCBus, null, SeverityType.Major, 1,
                IsBusVoltageNotValid, "The DC bus voltage sense is defect or unconnected", 4);

            // The two mains alarms work from different signals. Mains failure means all phases are
            // down, while partial mains failure is raised for rectifiers in AC failure.
            Ea06MainsFailure = new ElementAlarm(BindedEqu, 6, CStr.DcSyst.MainsFailure, CStr.DcSyst.ACBus, SeverityType.Minor, 4,
                IsMainsFailure, "All the phases are down");

            Ea07PartialMainsFailure = new ElementAlarm(BindedEqu, 7, CStr.DcSyst.MainsPartialFailure, CStr.DcSyst.ACBus, null, SeverityType.Minor, 4
                , IsPartialMainsFailure, "Some rectifiers are in AC Failure", 10);

            Ea08MainsLow = new ElementAlarm(BindedEqu, 8, CStr.DcSyst.MainsLow, CStr.DcSyst.ACBus, null, SeverityType.Warning, 4,
                IsMainsLow, "The main voltage is low on one or more phases", 10);

            Ea09MainsHigh = new ElementAlarm(BindedEqu, 9, CStr.DcSyst.MainsHigh, CStr.DcSyst.ACBus, null, SeverityType.Warning, 4,
                IsMainsHigh, "The main voltage is high on one or more phases", 10);

            Ea10OneRectifierFailure = new ElementAlarm(BindedEqu, 10, CStr.DcSyst.OneRectifierFailure, CStr.DcSyst.Rectifiers, null, SeverityType.Minor, 2,
                IsRectifierFailure, "One rectifier must be replaced", 5);

            Ea11MoreThanOneRectifierFailure = new ElementAlarm(BindedEqu, 11, CStr.DcSyst.MoreThanOneRectifierFailure, CStr.DcSyst.Rectifiers, SeverityType.Major, 1,
                IsMoreThanOneRectifierFailure, "More than one rectifier must be replaced");

            // This alarm covers two cases: too few present rectifiers compared with the configured
            // minimum, and lost communication with some rectifiers.
            Ea12MissingRectifiers = new ElementAlarm(BindedEqu, 12, CStr.DcSyst.MissingRectifiersCommLost, CStr.DcSyst.Rectifiers, SeverityType.Major, 1,
                 IsRectifierCanFail, "There is not enough rectifier according to the minimal number of rectifier configuration element. It can also a problem of communication with some rectifiers");

            Ea13BatteryLastTestFailed = new ElementAlarm(BindedEqu, 13, CStr.DcSyst.BatteryLastTestFailed, CStr.DcSyst.Battery, SeverityType.Minor, 3,
                  IsBatteryTestFailed, "The last battery test did not succeed. Maybe the battery should be replaced.");

            // The description states that this alarm stays inactive during AC failure or a battery
            // test.
            Ea14BatteryOnDischarge = new ElementAlarm(BindedEqu, 14, CStr.DcSyst.BatteryOnDischarge, CStr.DcSyst.Battery, SeverityType.Minor, 3,
                   IsBatteryOnDischarge, "The battery is discharging. This means that the load is too high for the installed rectifiers. This alarm is inactive when the system in AC Failure or during a battery test.");

            // The temperature alarms wrap their checks in anonymous delegates. Each check runs
            // again whenever the alarm evaluates, not once at construction.
            Ea18BatteryTemperatureHigh = new ElementAlarm(BindedEqu, 18, CStr.DcSyst.BatteryTemperatureTooHigh, CStr.DcSyst.Battery, SeverityType.Minor, 3,
              delegate()
              {
                  return BatteryTemperatureHighAlarm();
              }, "The temperature of the battery is too high.  There is an hysteresis corresponding to battery parameter 'Temperature hysteresis'.");

            // Fixing is set after construction because this constructor overload takes no fixing
            // text. Alarms 19 and 20 below follow the same pattern.
            Ea18BatteryTemperatureHigh.Fixing = "Check battery temperature";

            Ea19BatteryTemperatureLow = new ElementAlarm(BindedEqu, 19, CStr.DcSyst.BatteryTemperatureTooLow, CStr.DcSyst.Battery, SeverityType.Minor, 3,
              delegate()
              {
                  return BatteryTemperatureLowAlarm();
              }, "The temperature of the battery is too low.  There is an hysteresis corresponding to battery parameter 'Temperature hysteresis'.");

            Ea19BatteryTemperatureLow.Fixing = "Check battery temperature";

            // The sensor-failure alarm shares group Battery, severity Minor and the number 3 with
            // the two temperature alarms above.
            Ea20BatteryTemperatureSensorFailure = new ElementAlarm(BindedEqu, 20, CStr.DcSyst.BatteryTemperatureSensorFail, CStr.DcSyst.Battery, SeverityType.Minor, 3,
              delegate()
              {
                  return BatteryTemperatureSenseError();
              }, "The battery temperature sensor (NTC) is not working properly.");

            Ea20BatteryTemperatureSensorFailure.Fixing = "Check battery sensor";

        }
        #endregion
    }//End of Class ProxyDcSystemCordex

}
