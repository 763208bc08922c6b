using System;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// Proxy of a battery string equipment.
    /// </summary>
    public class ProxyBatteryString : ProxyEquipment
    {
        private string _batteryId;
        private string _manufacturer ;
        private string _model ;
        private string _dateCode ;
        private string _comments ;
        private ElementData _edBatteryCurrent;

        /// <summary>
        /// The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in
        /// order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10.
        /// </summary>
        public float ChLimit;

        /// <summary>
        /// The battery capacity in Ampère Hours.
        /// </summary>
        public uint Capacity;

        /// <summary>
        /// Reading of the current coming from the XC output boolean (or when absent from the XC current value)
        /// </summary>
        public float Current;

        private ElementConfig _ecBatteryChargeCurrentLimit;
        private ElementConfig _ecBatteryStringCapacity;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyBatteryString"/> class.
        /// </summary>
        /// <param name="bs">The bindee.</param>
        public ProxyBatteryString(BatteryString bs)
            : base(bs)
        {
            // Description fields start empty so the getters never return null.
            _batteryId = "";
            _manufacturer="";
            _model="";
            _dateCode="";
            _comments="";
            // Starts at 10000, the top of the configurable range, which matches the default given
            // in InitTableConfig.
            ChLimit = 10000f;
            // The back link must be set before InitTableAll, which calls the table initialisers of
            // this proxy.
            bs.ProxyBs = this;
            bs.InitTableAll();
        }

        /// <summary>
        /// Initializes the table description.
        /// </summary>
        public override void InitTableDescription()
        {
            // Items 1 to 5 are free text; every setter accepts any value and always reports Ok.
            new ElementDescription(BindedEqu, 1, "Battery ID", "Battery Information", "",
                                   () => _batteryId, value =>
                                                         {
                                                             _batteryId = value;
                                                             return SomeEnum.SetValueCode.Ok;
                                                         }, "A free text zone to store the Battery Id");

            new ElementDescription(BindedEqu, 2, "Manufacturer", "Battery Information", "",
                                   () => _manufacturer, value =>
                                                            {
                                                                _manufacturer = value;
                                                                return SomeEnum.SetValueCode.Ok;
                                                            }, "A free text zone to store the Battery Manufacturer");

            new ElementDescription(BindedEqu, 3, "Model", "Battery Information", "",
                                   () => _model, value =>
                                                     {
                                                         _model = value;
                                                         return SomeEnum.SetValueCode.Ok;
                                                     }, "A free text zone to store the Battery Model");

            new ElementDescription(BindedEqu, 4, "Date Code", "Battery Information", "",
                                   () => _dateCode, value =>
                                                        {
                                                            _dateCode = value;
                                                            return SomeEnum.SetValueCode.Ok;
                                                        }, "A free text zone to store the Battery Date Code");

            new ElementDescription(BindedEqu, 5, "Comments", "Battery Information", "",
                                   () => _comments, value =>
                                                        {
                                                            _comments = value;
                                                            return SomeEnum.SetValueCode.Ok;
                                                        }, "A free text zone to store comments on the Battery");
        }

        /// <summary>
        /// Initializes the table alarm.
        /// </summary>
        public override void InitTableAlarm()
        {
            //no alarm here
        }

        /// <summary>
        /// Gets the value of the current error. In normal mode this value is zero or negative. 
        /// When HiLim is negative (discharging), CurrentError is equal to current + HiLim. When HiLim is non negative 
        /// (charging), CurrentError is equal to -current + HiLim.
        /// </summary>
        /// <returns></returns>
        public float GetCurrentError()
        {
            // Zero or negative once Current reaches ChLimit; e.g. Current 12 and ChLimit 10 give
            // -2.
            return -Current + ChLimit;
        }

        /// <summary>
        /// Initializes the table data.
        /// </summary>
        public override void InitTableData()
        {
            _edBatteryCurrent = new ElementData(BindedEqu, 11, "Battery Input Current", "Battery", "",
                                                SomeEnum.Unit.Ampere,
                                                () => Current.ToString("F1", CompasStaticVars.TheNumberFormat), () => Current,
                                                true, "Measurement of the battery input current. A negative value means that the battery is discharging");
            // Resizes the history record of the battery current; the meaning of the four sizes is
            // set by ReInitLength.
            _edBatteryCurrent.TheElementDataRecord.ReInitLength(120, 480, 48, 366);
        }

        /// <summary>
        /// Initializes the table config.
        /// </summary>
        public override void InitTableConfig()
        {
            // Clearing first lets this method run again without piling up duplicate entries.
            TableConfig.Clear();

            // Accepts whole numbers from 0 to 10000 Ah; the default shown in the range is 0.
            _ecBatteryStringCapacity = new ElementConfig(BindedEqu, 11, "Battery String Capacity", "Battery", "",
                                                         SomeEnum.Unit.AmpereHour,
                                                         () => Capacity.ToString(CompasStaticVars.TheCultureInfo),
                                                         value => TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref Capacity, 0, 10000)),
                                                         "The battery capacity in Ah.",
                                                         SomeFunctions.Range(0, 10000, 0));

            // Accepts 0 to 10000 A; the range default of 10000 matches the initial ChLimit.
            _ecBatteryChargeCurrentLimit = new ElementConfig(BindedEqu, 12, "Battery Charge Current Limit", "Battery",
                                                             "", SomeEnum.Unit.Ampere,
                                                             () => ChLimit.ToString("F2", CompasStaticVars.TheNumberFormat),
                                                             value => TrySet(SomeFunctions.TryParseAndWriteFloat(value, ref ChLimit, 0, 10000)),
                                                             "The maximal battery current when the battery is charging. The monitoring regulates the bus voltage in order to satisfy this condition. This parameter is often equal to the nominal battery capacity divided by 10.",
                                                             SomeFunctions.Range(0, 10000, 10000));
        }
        /// <summary>
        /// Initializes the table control.
        /// </summary>
        public override void InitTableControl()
        {
            // The battery string exposes no control entries.
            TableControl.Clear();
        }
    }
}
