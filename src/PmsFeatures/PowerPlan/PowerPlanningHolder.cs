/*
 * Drives one planned power unit, producer or consumer: it holds a day plan and an intraday plan,
 * picks the required power from them each cycle, and exposes the unit's values, configuration,
 * alarm and controls as linkable elements. UpdateWithPlan is the periodic step: it refreshes the
 * measured power from the configured equation, marks the measurement invalid when stale, and
 * prefers intraday over day over the configured default. InitElements must run after construction
 * to register the LinkablePlanning elements under an ID base derived from plan type and id, and
 * Unlink detaches them again. External control writes set the measured power and device state,
 * which the health-check XML and the JSON summary report.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.ModbusAgent;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.Json;

namespace ZalmeMex.PmsFeatures.PowerPlan
{
    public partial class PowerPlanningHolder
    {
        /// <summary>
        /// Readonly reference, so day plans have to be merged into this object; IntraDayCommand can
        /// also be reassigned.
        /// </summary>
        public readonly PowerPlanning DayCommand;
        public PowerPlanning IntraDayCommand;
        /// <summary>
        /// Power chosen by UpdateWithPlan from the intraday plan, the day plan or _powerDefault.
        /// </summary>
        private readonly EntFloatK _requiredPower;
        private readonly EntFloatKCf _powerDefault;
        private readonly EntFloatKCf _powerMaxPower;
        /// <summary>
        /// Measured power, fed either by the power equation or by the Update Actual Power control.
        /// </summary>
        private readonly EntFloatR _power;
        private readonly ExpressionEvalEqu _evalPower;
        public EntStringCf EntUnitName;
        /// <summary>
        /// Show the day and intraday plan power in force now, or NaN when no entry covers the
        /// current time.
        /// </summary>
        private readonly EntFloatK EntPowerPlanIntraday;
        private readonly EntFloatK EntPowerPlanDay;
        public EntStringEnum<EDevState> devState = new EntStringEnum<EDevState>(
            EDevState.Unknown,
            new Dictionary<EDevState, IStrPtr>{
                { EDevState.Unknown, CStrGeneric.Unknown },
                { EDevState.Ok, CStrGeneric.Ok },
                { EDevState.Starting, CStrGeneric.Starting },
                { EDevState.Off, CStrGeneric.Off },
                { EDevState.Maintenance, CStrGeneric.Maintenance },
                { EDevState.Disabled, CStrGeneric.Disabled }
            });
        /// <summary>
        /// Reports which source supplied the required power in the last UpdateWithPlan call.
        /// </summary>
        private EntStringEnum<EPlanInUse> _planInUse = new EntStringEnum<EPlanInUse>(
            EPlanInUse.Default,
            new Dictionary<EPlanInUse, IStrPtr>{
                { EPlanInUse.Default, InternalStr.New("Default") },
                { EPlanInUse.Day, InternalStr.New("Day") },
                { EPlanInUse.Intraday, InternalStr.New("IntraDay") }
            });
        /// <summary>
        /// The plan entry in force after the last UpdateWithPlan, or null when the default power is
        /// used.
        /// </summary>
        public PowerPlanEntry EntryMotor1;
        public LinkablePlanning LkPlanning;
        private uint _planId;
        private EPlanType _planType;

        /// <summary>
        /// Feeds the Power Measurement Failure alarm: true whenever the measured power is not
        /// valid, including after the 20-second staleness check.
        /// </summary>
        private bool MeasurementFailure()
        {
            return _power.EntState != EEntState.Valid;
        }

        public EPlanType PlanType
        {
            get { return _planType; }
            private set { _planType = value; }
        }

        public PowerPlanningHolder(
            uint id, 
            string unitName,
            EPlanType planType,
            EnergySystem es)
        {
            DayCommand = new PowerPlanning();
            IntraDayCommand = new PowerPlanning();
            _planId = id;
            EntUnitName = new EntStringCf(unitName);
            PlanType = planType;
            _evalPower = new ExpressionEvalEqu(es);
            // Entity names join the plan type name and id, e.g. Producer with id 3 gives
            // ProducerRequPower3, ProducerPower3Def and ProducerPower3Max.
            _requiredPower = new EntFloatK(null, PlanType + "RequPower" + id, "F1");
            _powerDefault = new EntFloatKCf(null, PlanType + "Power" + id + "Def", 0, 0, 10000000, "F1");
            _powerMaxPower = new EntFloatKCf(null, PlanType + "Power" + id + "Max", 0, 0, 10000000, "F1");
            _power = new EntFloatR((IDevice)null, PlanType + "Power" + id, "F1");
            // Must come after EntUnitName is set, because LinkablePlanning reads the unit name in
            // its constructor.
            LkPlanning = new LinkablePlanning(this);
            EntPowerPlanDay = new EntFloatK(null, PlanType + "PowPlanDay" + id, "F1");
            EntPowerPlanIntraday = new EntFloatK(null, PlanType + "PowPlanIntradDay" + id, "F1");
        }

        public void UpdateWithPlan()
        {
            DateTime cachedNowUtc = TimeMgr.CachedNow;
            // With an empty equation, _power changes only through the Update Actual Power control.
            if (_evalPower.Expression != "")
            {
                _power.Update(_evalPower.GetFloatFromEval());
            }
            // A measurement older than 20 seconds is flagged invalid, which raises the alarm and
            // reports the unit as not online.
            if (_power.TimeMsSinceLastUpdate > 20000)
            {
                _power.EntState = EEntState.Invalid;
            }
            // Both plans are looked up at the same instant; intraday wins over day, and day over
            // the configured default.
            PowerPlanEntry intraDayPlan = IntraDayCommand.GetPlanAt(cachedNowUtc);
            EntPowerPlanIntraday.Value = intraDayPlan == null ? Single.NaN : intraDayPlan.Power;
            PowerPlanEntry dayPlan = DayCommand.GetPlanAt(cachedNowUtc);
            EntPowerPlanDay.Value = dayPlan == null ? Single.NaN : dayPlan.Power;
            if (intraDayPlan != null)
            {
                _requiredPower.Value = intraDayPlan.Power;
                EntryMotor1 = intraDayPlan;
                _planInUse.Value = EPlanInUse.Intraday;
            }
            else if (dayPlan != null)
            {
                EntryMotor1 = dayPlan;
                _requiredPower.Value = dayPlan.Power;
                _planInUse.Value = EPlanInUse.Day;
            }
            else
            {
                EntryMotor1 = null;
                _requiredPower.Value = _powerDefault.Value;
                _planInUse.Value = EPlanInUse.Default;
            }
        }

        public void InitElements(
            Equipment equ,
            uint featureBaseId)
        {
            // Example: base 1000, Consumer id 2 gives 1000 + 50 + 20 = 1070; Producer id 5 gives
            // 1000 + 200 + 50 = 1250; Producer id 3 gives 1030.
            uint edBaseId = featureBaseId;
            if (PlanType == EPlanType.Consumer)
            {
                edBaseId = edBaseId + 50;
            }
            else if (PlanType == EPlanType.Producer)
            {
                if (_planId > 4)
                {
                    edBaseId = edBaseId + 200; 
                }
            }
            //Generator with planId 1-4 will have no EdBaseId shift
            edBaseId = edBaseId + 10 * _planId;
            // Creates the elements under the shifted ID base and attaches them to the equipment;
            // Unlink reverses the attachment.
            var plList = LkPlanning.InitAndGetCollection(null, edBaseId);
            plList.LinkWithEquipment(equ);
        }

        /// <summary>
        /// Writes one HealthCheckMessage element; Online is lowercase true or false from the
        /// measurement state, and Power is the measured value's text.
        /// </summary>
        public void AppendXmlHealthCheckMessage(
            XmlWriter xmlWriter,
            string ean)
        {
            xmlWriter.WriteStartElement("HealthCheckMessage");
            xmlWriter.WriteStartElement("EAN");
            xmlWriter.WriteString(ean);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("unitName");
            xmlWriter.WriteString(EntUnitName.ValueString);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("Online");
            xmlWriter.WriteString((_power.EntState == EEntState.Valid).ToString(StringMgr.TheCultureInfo).ToLower());
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("Power");
            xmlWriter.WriteString(_power.ValueString);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Compact status with the unit name, online flag and measured power in kilowatts.
        /// </summary>
        public JsonSimple GetSimpleJson(string ean)
        {
            JsonSimple j = new JsonSimple();
            j.Add("name", EntUnitName.Value);
            j.Add("online", _power.EntState == EEntState.Valid);
            j.Add("power_kw", _power.Value);
            return j;
        }

        public void Unlink()
        {
            LkPlanning.UnlinkWithEquipment(true);
        }

        public partial class LinkablePlanning : LinkableCollectionWithSameStartId
        {
            /// <summary>
            /// Handles kept for callers; the alarm, state, plan views and controls are created
            /// without being stored here.
            /// </summary>
            public ElementDescription EdUnitName;
            public ElementData EdRequestedPower;
            public ElementData EdPower;
            public ElementData EdPlanInUse;
            public ElementConfig EcDefPower;
            public ElementConfig EcMaxPower;
            public ElementConfig EcPowerEquation;
            private PowerPlanningHolder _pwh;

            /// <summary>
            /// The unit name is read once here, so later changes to EntUnitName do not reach this
            /// base registration.
            /// </summary>
            public LinkablePlanning(PowerPlanningHolder pwh)
                : base(CStrGeneric.PowerManagement, InternalStr.New(pwh.EntUnitName.Value))
            {
                _pwh = pwh;
            }

            /// <summary>
            /// Indices are fixed per element kind: data 0 to 5, config 0 to 2, controls 0 and 1,
            /// alarm 1; the unit name description takes index 3 for consumers and 0 for producers.
            /// </summary>
            protected override void InitWithoutIdShifts()
            {
                EdRequestedPower = new ElementData(this, 0, CStrGeneric.RequestedPower, Unit.KiloWatt,
                    _pwh._requiredPower, RecordMode.EnabledByDefault) {InDashboardDefault = true};

                EdPower = new ElementData(this, 1, CStrGeneric.Power, Unit.KiloWatt,
                    _pwh._power, RecordMode.EnabledByDefault) {InDashboardDefault = true};

                new ElementAlarm(this, 1, InternalStr.New("Power Measurement Failure"), SomeEnum.SeverityType.Major, 0,
                    _pwh.MeasurementFailure, "No recent measurement available");

                EdPlanInUse = new ElementData(this, 2, CStrGeneric.PlanInUse, Unit.NoneNumber,
                    _pwh._planInUse, RecordMode.DisabledByDefault) {InDashboardDefault = true};

                EdUnitName = new ElementDescription(
                    this, (uint) (_pwh.PlanType == EPlanType.Consumer ? 3 : 0), CStrGeneric.UnitName, _pwh.EntUnitName,
                    "The Unit Name")
                {
                    InDashboardDefault = true
                };

                new ElementData(this, 3, CStrGeneric.State, Unit.NoneNumber,
                    _pwh.devState, RecordMode.EnabledByDefault);

                new ElementData(this, 4, InternalStr.New("Power Plan Day"), Unit.KiloWatt,
                    _pwh.EntPowerPlanDay, RecordMode.DisabledByDefault);

                new ElementData(this, 5, InternalStr.New("Power Plan Intraday"), Unit.KiloWatt,
                    _pwh.EntPowerPlanIntraday, RecordMode.DisabledByDefault);

                EcDefPower = new ElementConfig(
                    this, 0, CStrGeneric.DefaultPower, Unit.KiloWatt, _pwh._powerDefault, "", LicInfo.Syneno);
                EcMaxPower = new ElementConfig(
                    this, 1, CStrGeneric.MaximumPower, Unit.KiloWatt, _pwh._powerMaxPower, "", LicInfo.Syneno);
                EcPowerEquation = new ElementConfig(
                    this, 2, CStrGeneric.PowerEquation, Unit.None, _pwh._evalPower, "", LicInfo.Syneno);

                // Writes to these controls are handled by UpdateActualPower and UpdateActualState
                // below.
                var updatePowerElem = ElementControl(0, InternalStr.New("Update Actual Power"),
                    Group, Subgroup, UpdateActualPower, "", _pwh._requiredPower);
                updatePowerElem.TheModbusConversion = ModbusConversion.CastAsShort;
                var updateStateElem = ElementControl(1, InternalStr.New("Update Actual State"),
                    Group, Subgroup, UpdateActualState, "", _pwh.devState);
                updateStateElem.TheModbusConversion = ModbusConversion.CastAsShort;
            }

            /// <summary>
            /// Accepts 0 to 5, matching EDevState Unknown through Disabled, so "3" sets Off;
            /// anything else returns BadArgument and leaves the state unchanged.
            /// </summary>
            public SomeEnum.SetValueCode UpdateActualState(string v)
            {
                byte intValue = 0;
                if (SomeFunctions.TryParseAndWriteUInt8(v, ref intValue, 0, 5))
                {
                    _pwh.devState.Value = (EDevState)intValue;
                    return SomeEnum.SetValueCode.Ok;
                }
                return SomeEnum.SetValueCode.BadArgument;
            }

            /// <summary>
            /// Sets _power, the same entity the equation updates in UpdateWithPlan; returns
            /// CommandExecuted on success and BadArgument when the text does not parse.
            /// </summary>
            public SomeEnum.SetValueCode UpdateActualPower(string v)
            {
                float value = 0;
                if (SomeFunctions.TryParseAndWriteFloat(v, ref value, Single.MinValue, Single.MaxValue))
                {
                    _pwh._power.Update(value);
                    return SomeEnum.SetValueCode.CommandExecuted;
                }
                return SomeEnum.SetValueCode.BadArgument;
            } 
        }

        /// <summary>
        /// Default starts at 1, so Day is 2 and Intraday 3 as numeric values.
        /// </summary>
        public enum EPlanInUse
        {
            Default = 1,
            Day,
            Intraday
        }

        public enum EPlanType
        {
            Producer,
            Consumer
        }

        public enum EAlarmLevel
        {
            None, 
            Warning,
            Minor,
            Major,
            Critical
        }

        /// <summary>
        /// Values 0 to 5 are the range UpdateActualState accepts.
        /// </summary>
        public enum EDevState
        {
            Unknown,
            Ok,
            Starting,
            Off,
            Maintenance,
            Disabled
        }
    }
}
