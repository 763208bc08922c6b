/*
 * Exposes a CAN-connected DPC rectifier node as a Rectifier equipment. The proxy builds the
 * equipment's description, alarm, data and control tables from the node's values, and it turns
 * control writes into requests on the DC system proxy. BindWithRectifer is the entry point: it
 * reuses a proxy already attached to the rectifier or constructs a new one. Construction links the
 * node and then fills the tables in a fixed order. Alarm and description callbacks read the node's
 * flags when called, while RefreshSlow tracks whether the node still answers and sets the
 * rectifier's presence to match.
 */
using ZalmeMex.CStr;
using ZalmeMex.Devices.Can.Dpc;
using ZalmeMex.Elements;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;

namespace ZalmeMex.Devices.Can.Dpc
{
    /// <summary>
    /// Keeps the alarm and control elements it creates in public fields so they stay reachable
    /// after the tables are built. MyDpcRectifier and Rect are set during construction, and every
    /// property and callback below dereferences them.
    /// </summary>
    public class ProxyRectifierDpc : ProxyEquipment
    {
        public ElementAlarm EaAcFail;
        public ElementAlarm EaDcFail;
        public ElementAlarm EaTempError;
        public ElementAlarm EaRemoteOff;

        /// <summary>
        /// Kept in a field, unlike the other data elements; it reads the node's integrated AC
        /// voltage.
        /// </summary>
        private ElementData _edInputVoltage;

        public ElementControl EcoLocateRect;

        public DpcRect MyDpcRectifier;
        public Rectifier Rect;

        public float OutputVoltage
        {
            get { return MyDpcRectifier.OdOutputVoltage.Value; }
        }

        public float OutputCurrent
        {
            get { return MyDpcRectifier.OdOutputCurrent.Value; }
        }

        /// <summary>
        /// Falls back to 3000 when the node exposes no current limit object; otherwise returns that
        /// limit's value.
        /// </summary>
        public float OutputCurrentMax
        {
            get
            {
                if(MyDpcRectifier.OdOutputCurrentLimit == null)
                {
                    return 3000f;
                }
                return MyDpcRectifier.OdOutputCurrentLimit.Value; }
        }

        /// <summary>
        /// Returns the node's rated output power, or 3000 when the node has no rated output power
        /// object.
        /// </summary>
        public float OutputPowerMax
        {
            get
            {
                if(MyDpcRectifier.OdRatedOutputPower == null)
                {
                    return 3000f;
                }
                return MyDpcRectifier.OdRatedOutputPower.Value; }
        }

        /// <summary>
        /// Reads the same rated output power object as OutputPowerMax, with the same 3000 fallback.
        /// </summary>
        public float OutputPowerMaxNominal
        {
            get {
                if (MyDpcRectifier.OdRatedOutputPower == null)
                {
                    return 3000f;
                }
                return MyDpcRectifier.OdRatedOutputPower.Value; }
        }

        /// <summary>
        /// Uses the node's rated output current when that object is present, and the fixed quotient
        /// otherwise.
        /// </summary>
        public float OutputCurrentMaxNominal
        {
            get {
                if (MyDpcRectifier.OdRatedOutputCurrent == null)
                {
                    return 50000f/900f; // 55,555557 A
                }
                return MyDpcRectifier.OdRatedOutputCurrent.Value; }
        }

        public float ACInputVoltage
        {
            get { return MyDpcRectifier.OdAcIntegratedVoltage.Value; }
        }

        /// <summary>
        /// True when any of four node flags is set: environmental over-temperature, fan failure,
        /// input over-voltage or external short circuit on the output. Input under-voltage is not
        /// part of it.
        /// </summary>
        public bool InAlarm
        {
            get
            {
                return MyDpcRectifier.AlarmEnvironmentalOverTemp || MyDpcRectifier.AlarmFanFailure ||
                       MyDpcRectifier.AlarmInputOverVoltage || MyDpcRectifier.AlarmOutputExternalShortCircuit;
            }
        }

        /// <summary>
        /// Rebuilds the description table with the product name (id 1) and the serial number (id
        /// 6). Both are computed through callbacks into the node and shown on the dashboard by
        /// default.
        /// </summary>
        public override void InitTableDescription()
        {
            TableDescription.Clear();
            var elementDescription = new ElementDescription(BindedEqu, 1, CStrGeneric.ProductName,
                                                            CStrGeneric.ProductInfo, null, CustomGetProductName,
                                                            null, "The rectifier product name (With CAN capable rectifiers)");
            elementDescription.InDashboardDefault = true;
            var elementDescription2 = new ElementDescription(BindedEqu, 6, CStrGeneric.SerialNumber,
                                                             CStrGeneric.ProductInfo, null, CustomGetSerial,
                                                             null, "The rectifier serial number");
            elementDescription2.InDashboardDefault = true;

            // A node in MPPT mode also sets the equipment's customer reference to MPPT; other
            // modes leave the reference untouched.
            if(MyDpcRectifier.MyModeDpc == DpcRect.ModeDpc.Mppt)
            {
                BindedEqu.CustomerReference.Value = "MPPT";
            }
        }

        /// <summary>
        /// Creates four alarms with ids 1 to 4, each evaluated by a callback below. All are Major
        /// except remote off, which is a Warning.
        /// </summary>
        public override void InitTableAlarm()
        {
            EaAcFail = new ElementAlarm(BindedEqu, 1, CStrGeneric.SourceFailure, CStrGeneric.ACInput, null,
                                        SomeEnum.SeverityType.Major, 0, CustomAcFault,
                                        "The rectifier is in AC Failure.") {Fixing = "Check rectifier or AC IN"};
            EaDcFail = new ElementAlarm(BindedEqu, 2, CStrGeneric.Failure, CStrGeneric.DCOutput, null,
                                        SomeEnum.SeverityType.Major, 0, CustomDcFault,
                                        "The rectifier must be replaced because of a DC Failure.") {Fixing = "Check rectifier"};
            EaTempError = new ElementAlarm(BindedEqu, 3, CStrGeneric.TooHigh, CStrGeneric.Converter,
                                           CStrGeneric.Temperature, SomeEnum.SeverityType.Major, 0, CustomEaTempError,
                                           "The rectifier is too warm.") {Fixing = "Check rectifier temperature"};
            EaRemoteOff = new ElementAlarm(BindedEqu, 4, CStrGeneric.RemoteOff, CStrGeneric.Converter, null,
                                           SomeEnum.SeverityType.Warning, 0, CustomEaRemote,
                                           "The rectifier is in remote off.") {Fixing = "Check rectifier"};
        }

        /// <summary>
        /// Data ids follow a fixed numbering (1, 3, 5, 10 to 13, 15, 18). Each element is bound
        /// directly to a node object, and all are created with recording disabled by default.
        /// </summary>
        public override void InitTableData()
        {
            TableData.Clear();
            var elementData = new ElementData(BindedEqu, 1, CStrGeneric.Current, CStrGeneric.DCOutput, null,
                                              Unit.Ampere, MyDpcRectifier.OdOutputCurrent,
                                              RecordMode.DisabledByDefault, "");
            elementData.InDashboardDefault = true;
            var elementData2 = new ElementData(BindedEqu, 3, CStrGeneric.Voltage, CStrGeneric.DCOutput, null,
                                               Unit.Volt, MyDpcRectifier.OdOutputVoltage, RecordMode.DisabledByDefault,
                                               "");
            elementData2.InDashboardDefault = true;
            // Power maximum (id 5) is created only when the node exposes an output power limit
            // object.
            if(MyDpcRectifier.OdOutputPowerLimit != null)
            {
            var elementData2b = new ElementData(BindedEqu, 5, CStrGeneric.PowerMax, CStrGeneric.DCOutput, null,
                                               Unit.Watt, MyDpcRectifier.OdOutputPowerLimit, RecordMode.DisabledByDefault,
                                               "");
            }
            var elementData3 = new ElementData(BindedEqu, 10, CStrGeneric.Current, CStrGeneric.ACInput, null,
                                               Unit.Ampere, MyDpcRectifier.OdInputCurrent, RecordMode.DisabledByDefault,
                                               "");
            // Reads the same integrated AC voltage object as ACInputVoltage, under the Input group
            // with id 11.
            _edInputVoltage = new ElementData(BindedEqu, 11, CStrGeneric.Voltage, CStrGeneric.Input, null, Unit.Volt,
                                              MyDpcRectifier.OdAcIntegratedVoltage, RecordMode.DisabledByDefault,
                                              "The rectifier AC Input voltage");
            var elementData4 = new ElementData(BindedEqu, 12, CStrGeneric.Temperature, CStrGeneric.Converter, null,
                                               Unit.DegreeCelsius, MyDpcRectifier.OdEnvironmentTemp,
                                               RecordMode.DisabledByDefault, "");
            var elementData5 = new ElementData(BindedEqu, 13, CStrGeneric.FanSpeed, CStrGeneric.General, null,
                                               Unit.RotationPerMinute, MyDpcRectifier.OdFanSpeed,
                                               RecordMode.DisabledByDefault, "");

            // Service time (id 15) is added only when the node provides the second run-time
            // object.
            if(MyDpcRectifier.OdRunTime2 != null)
            {
                var elementData8 = new ElementData(BindedEqu, 15, CStrGeneric.ServiceTime, CStrGeneric.Converter, null,
                                                   Unit.Hour, MyDpcRectifier.OdRunTime2, RecordMode.DisabledByDefault,
                                                   "");
            }

            var elementData7 = new ElementData(BindedEqu, 18, CStrSensAct.HotspotTemperature, CStrGeneric.Converter,
                                               null, Unit.DegreeCelsius, MyDpcRectifier.OdHotspotTemp,
                                               RecordMode.DisabledByDefault, "");
        }

        /// <summary>
        /// The proxy offers no configuration values, so the table is only cleared.
        /// </summary>
        public override void InitTableConfig()
        {
            TableConfig.Clear();
        }

        /// <summary>
        /// Three controls: blink (id 1) to locate the unit, turn on (id 11) and turn off (id 12).
        /// All three go through the DC system proxy and ignore their string argument.
        /// </summary>
        public override void InitTableControl()
        {
            TableControl.Clear();
            EcoLocateRect = BindedEqu.ElementControl(1, CStrGeneric.Blink, CStrGeneric.Converter, null,

                                                     CustomSetBlinkLed, "", null);

            BindedEqu.ElementControl(11, CStrGeneric.TurnOn, CStrGeneric.Converter, null,
                                     CustomSetRectOn, "", null);
            BindedEqu.ElementControl(12, CStrGeneric.TurnOff, CStrGeneric.Converter, null,
                                     CustomSetRectOff, "", null);
        }

        /// <summary>
        /// Null when the DC system's proxy is not a ProxyDcSystemRectDpc. The control callbacks
        /// dereference it, so they need the rectifier to sit under such a DC system.
        /// </summary>
        public ProxyDcSystemRectDpc ProxyDcRectDpc
        {
            get { return Rect.MyDcSystem.Proxy as ProxyDcSystemRectDpc; }
        }

        /// <summary>
        /// Private, so instances come only through BindWithRectifer. Rect must be assigned before
        /// linking because LinkWithCANNodeDpcRectifier hands it to the node as its linked
        /// equipment.
        /// </summary>
        private ProxyRectifierDpc(Rectifier rect, DpcRect nodeDpc)
            : base(rect)
        {
            
            Rect = rect;
            // Marked present at once; RefreshSlow keeps this flag up to date afterwards.
            Rect.Present = true;
            Rect.AutoRemoveIfAbsent = true;
            LinkWithCANNodeDpcRectifier(nodeDpc);
        }

        
        /// <summary>
        /// If the rectifier already has a ProxyRectifierDpc, that proxy is returned and dpcRect is
        /// not looked at, so the earlier node stays linked. Otherwise a new proxy is built and
        /// linked to dpcRect.
        /// </summary>
        public static ProxyRectifierDpc BindWithRectifer(Rectifier rect, DpcRect dpcRect)
        {
            var proxyRectifierDpc = rect.Proxy as ProxyRectifierDpc;
            if(proxyRectifierDpc != null)
            {
                return proxyRectifierDpc;
            }
            return new ProxyRectifierDpc(rect, dpcRect);
        }


        /// <summary>
        /// The node must be stored first because every Init method reads it. The tables are then
        /// built in this order: description, alarm, data, config, control, linkables.
        /// </summary>
        private void LinkWithCANNodeDpcRectifier(DpcRect nodeDpc)
        {
            MyDpcRectifier = nodeDpc;
            MyDpcRectifier.EquipmentSimpleLink = Rect;
            InitTableDescription();
            InitTableAlarm();
            InitTableData();
            InitTableConfig();
            InitTableControl();
            InitTableLinkables();
        }

        public override void RefreshSlow()
        {
            // After more than 10000 ms without an answer, as judged by the node's
            // DeviceIsNotRespondingSince, the node is flagged MustBeRemoved and the rectifier is
            // set absent. Otherwise each call sets the rectifier present.
            if(MyDpcRectifier.DeviceIsNotRespondingSince(10000))
            {
                MyDpcRectifier.MustBeRemoved = true;
                Rect.Present = false;
                return;
            }
            Rect.Present = true;
        }

        #region custom methods
        private string CustomGetProductName()
        {
            return MyDpcRectifier.GetProductName();
        }

        private string CustomGetSerial()
        {
            return MyDpcRectifier.GetSerial();
        }

        /// <summary>
        /// AC failure covers both input over-voltage and input under-voltage.
        /// </summary>
        private bool CustomAcFault()
        {
            return MyDpcRectifier.AlarmInputOverVoltage || MyDpcRectifier.AlarmInputUnderVoltage;
        }

        /// <summary>
        /// DC failure uses the combined InAlarm condition, so a fan failure or an environmental
        /// over-temperature also raises it, alongside EaTempError.
        /// </summary>
        private bool CustomDcFault()
        {
            return InAlarm;
        }

        private bool CustomEaTempError()
        {
            return MyDpcRectifier.AlarmEnvironmentalOverTemp;
        }

        /// <summary>
        /// Remote off is raised while the node's StatusOnOff flag is true.
        /// </summary>
        private bool CustomEaRemote()
        {
            return MyDpcRectifier.StatusOnOff;
        }

        /// <summary>
        /// Ignores value, asks the DC system proxy to locate the rectifier by its Id, and reports
        /// CommandExecuted without waiting for the device.
        /// </summary>
        private SomeEnum.SetValueCode CustomSetBlinkLed(string value)
        {
            ProxyDcRectDpc.Locate(Rect.Id);
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Passes the rectifier's Id and false to SetOnOff, then reports CommandExecuted without
        /// any check.
        /// </summary>
        private SomeEnum.SetValueCode CustomSetRectOn(string value)
        {
            ProxyDcRectDpc.SetOnOff(Rect.Id, false);
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Passes the rectifier's Id and true to SetOnOff, again reporting CommandExecuted straight
        /// away.
        /// </summary>
        private SomeEnum.SetValueCode CustomSetRectOff(string value)
        {
            ProxyDcRectDpc.SetOnOff(Rect.Id, true);
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        #endregion
    }
}
