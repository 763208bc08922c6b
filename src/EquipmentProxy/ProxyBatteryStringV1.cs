/*
 * Adapts a BatteryString equipment to battery use. The adapter holds five free-text description
 * entries, replaceable measurement entries, a capacity and a charge current limit. The constructor
 * fills in default entries, registers itself as the string's ProxyBat, and stores two flags before
 * calling bs.InitTableAll. InitTableData and InitTableConfig read these flags. The regulation flag
 * adds the input-current data element 11 and the current-limit config 12, and the capacity flag
 * adds the capacity config 11. GetCurrentError compares the measured current with ChLimit.
 */
using ZalmeMex.Abstractions;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy
{
    public class ProxyBatteryStringV1 : ProxyEquipment, IProxyBattery
    {
        /// <summary>
        /// Set once in the constructor; decides whether the current data element and the
        /// current-limit config exist.
        /// </summary>
        private readonly bool _independantRegulation;
        private readonly bool _independantCapacity;

        private EntStringCf _batteryId;
        private EntStringCf _manufacturer;
        private EntStringCf _model;
        private EntStringCf _dateCode;
        private EntStringCf _comments;
        /// <summary>
        /// The charge current limit in amperes. It defaults to 10000 and is written only through
        /// MySet, with limits 0 and 10000.
        /// </summary>
        public float ChLimit;

        /// <summary>
        /// Exposed as config element 11 in ampere-hours only when independant capacity is enabled.
        /// </summary>
        public EntFloatCf Capacity;
        /// <summary>
        /// These entries start as standalone readers, and the public properties below let another
        /// source replace them.
        /// </summary>
        private IEntryFloatR _entVoltage;
        private IEntryFloatR _entTemperature;
        private IEntryFloatR _entCurrent;
        private IEntryFloatR _entVoltageMidpoint;
        private IEntryBoolR _entFuseOpen;
        public ISmartBattery SmartBattery { get; set; }
        public EntFloatCf MidpointUnbalanceThreshold { get; set; }
        public EntFloatCf MidpointUnbalanceHysteresis { get; set; }
        private IEntryBoolR _entBreakerOpen;

        /// <summary>
        /// Private so that creation goes through BindWithBatteryString.
        /// </summary>
        private ProxyBatteryStringV1(BatteryString bs, bool independantRegulation, bool independantCapacity) :
            base(bs)
        {
            _batteryId = new EntStringCf("");
            _manufacturer = new EntStringCf("");
            _model = new EntStringCf("");
            _dateCode = new EntStringCf("");
            _comments = new EntStringCf("");
            ChLimit = 10000;
            Capacity = new EntFloatCf(0, 0, 100000, ("F0"));

            _entVoltage = new EntFloatR(null, "BatVolt", "F2");
            _entTemperature = new EntFloatR(null, "BatTemp", "F1");
            _entCurrent = new EntFloatR(null, "BatCurrent", "F1");
            _entVoltageMidpoint = new EntFloatR(null, "BatVoltMidpoint", "F2");
            _entFuseOpen = new EntBoolR(false);
            _entBreakerOpen = new EntBoolR(false);

            // The proxy is attached to the string before its tables are built, and the flags are
            // assigned before that build because the table initialisers read them.
            bs.ProxyBat = this;
            _independantRegulation = independantRegulation;
            _independantCapacity = independantCapacity;
            bs.InitTableAll();
        }

        public static ProxyBatteryStringV1 BindWithBatteryString(BatteryString bs, bool independantRegulation,
            bool independantCapacity)
        {
            return new ProxyBatteryStringV1(bs, independantRegulation, independantCapacity);
        }

        #region Logiciel part

        /// <summary>
        /// The five text fields become description ids 1 to 5 under one "Battery Information"
        /// group.
        /// </summary>
        public override void InitTableDescription()
        {
            var cf = InternalStr.New("Battery Information");
            // ReSharper disable ObjectCreationAsStatement
            new ElementDescription(BindedEqu, 1, InternalStr.New("Battery ID"), cf, null, _batteryId,
                "A free text zone to store the Battery Id");
            new ElementDescription(BindedEqu, 2, InternalStr.New("Manufacturer"), cf, null, _manufacturer,
                "A free text zone to store the Battery Manufacturer");
            new ElementDescription(BindedEqu, 3, InternalStr.New("Model"), cf, null, _model,
                "A free text zone to store the Battery Model");
            new ElementDescription(BindedEqu, 4, InternalStr.New("Date Code"), cf, null, _dateCode,
                "A free text zone to store the Battery Date Code");
            new ElementDescription(BindedEqu, 5, InternalStr.New("Comments"), cf, null, _comments,
                "A free text zone to store comments on the Battery");
            // ReSharper restore ObjectCreationAsStatement
        }

        /// <summary>
        /// This proxy defines no alarms.
        /// </summary>
        public override void InitTableAlarm()
        {
        }

        /// <summary>
        /// ChLimit minus the measured current. With ChLimit 10 and a current of 12 A the result is
        /// -2, an overshoot. A discharging battery has a negative current, which raises the result.
        /// </summary>
        public float GetCurrentError()
        {
            return -EntCurrent.Value + ChLimit;
        }

        public override void InitTableData()
        {
            // The input current is recorded as data element 11 only when regulation is
            // independant.
            if(_independantRegulation)
            {
                // ReSharper disable ObjectCreationAsStatement
                new ElementData(BindedEqu, 11, CStrGeneric.InputCurrent, CStrGeneric.Battery, null, Unit.Ampere,
                    EntCurrent,
                    RecordMode.MandatoryForBatTest,
                    "Measurement of the battery input current. A negative value means that the battery is discharging");
                // ReSharper restore ObjectCreationAsStatement
            }
        }

        public IEntryFloatR EntVoltage
        {
            get { return _entVoltage; }
            set { _entVoltage = value; }
        }

        public IEntryFloatR EntTemperature
        {
            get { return _entTemperature; }
            set { _entTemperature = value; }
        }

        /// <summary>
        /// Read by GetCurrentError and handed to data element 11 when InitTableData runs.
        /// </summary>
        public IEntryFloatR EntCurrent
        {
            get { return _entCurrent; }
            set { _entCurrent = value; }
        }

        public IEntryFloatR EntVoltageMidpoint
        {
            get { return _entVoltageMidpoint; }
            set { _entVoltageMidpoint = value; }
        }

        public IEntryBoolR EntFuseOpen
        {
            get { return _entFuseOpen; }
            set { _entFuseOpen = value; }
        }

        public IEntryBoolR EntBreakerOpen
        {
            get { return _entBreakerOpen; }
            set { _entBreakerOpen = value; }
        }

        public override void InitTableConfig()
        {
            // The table is cleared first, so repeated calls start from an empty config table.
            TableConfig.Clear();

            if(_independantCapacity)
            {
                // ReSharper disable once ObjectCreationAsStatement
                new ElementConfig(BindedEqu, 11, CStrGeneric.StringCapacity,
                    CStrGeneric.Battery, null, Unit.AmpereHour, Capacity, "The battery capacity in Ah.");
            }

            // The current limit is read and written through MyGet and MySet, not through an entry
            // object.
            if(_independantRegulation)
            {
                // ReSharper disable ObjectCreationAsStatement
                // ReSharper disable once RedundantCast
                new ElementConfig(BindedEqu, 12, CStrGeneric.CurrentLimit, CStrGeneric.Battery, CStrGeneric.Charge,
                    Unit.Ampere, MyGet, MySet,
                    "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10.",
                    SomeFunctions.Range(0, 10000, 10000));
                // ReSharper restore ObjectCreationAsStatement
            }
        }

        public override void InitTableControl()
        {
            // The control table is cleared and left empty.
            TableControl.Clear();
        }

        private string MyGet()
        {
            // Formats with two decimals, so the default 10000 becomes "10000.00" using
            // StringMgr.TheNumberFormat.
            return ChLimit.ToString("F2", StringMgr.TheNumberFormat);
        }

        private SomeEnum.SetValueCode MySet(string value)
        {
            // The parsed value is written straight into ChLimit by ref, with limits 0 and 10000.
            // TrySet then turns the parse result into the returned code.
            return TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref ChLimit, 0, 10000));
        }
        #endregion
    }
}
