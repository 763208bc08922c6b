/*
 * Presents a rectifier reached through a DPC node as equipment: its properties read live values
 * from the node, and its Init methods register description, alarm, data and control elements on
 * the bound equipment. The constructor only marks the rectifier present.
 * LinkWithCANNodeDpcRectifier must run next, because every getter, alarm check and data element
 * reads MyDpcRectifier, which it sets before building all tables. RefreshSlow then tracks presence
 * from node responsiveness, and control commands are forwarded to the DC system's DPC proxy,
 * addressed by the rectifier Id.
 */
using ZalmeMex.Elements;
using ZalmeMex.Dpc;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using System.Runtime.CompilerServices;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentProxy
{
    using CStr = ZalmeMex.Strings.CStr;

    public class ProxyRectifierDpc : ProxyEquipment
    {
                /// <summary>
        /// Output Voltage of the rectifier
        /// </summary>
        public float OutputVoltage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return MyDpcRectifier.OdOutputVoltage.Value; }
        }
        /// <summary>
        /// Current of the rectifier
        /// </summary>
        public float OutputCurrent
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return MyDpcRectifier.OdOutputCurrent.Value; }
        }
        /// <summary>
        /// Current max of the rectifier
        /// </summary>
        public float OutputCurrentMax
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // When the node exposes no current limit object, a fixed 3000 is returned instead
                // of throwing on a null access.
                if (MyDpcRectifier.OdOutputCurrentLimit == null) { return 3000; }
                return MyDpcRectifier.OdOutputCurrentLimit.Value;
            }
        }
        /// <summary>
        /// Power max of the rectifier
        /// </summary>
        public float OutputPowerMax
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
               // Reads the same rated power object as OutputPowerMaxNominal, so both properties
               // always return the same value, including the 3000 fallback.
               if (MyDpcRectifier.OdRatedOutputPower == null) { return 3000; }
                return MyDpcRectifier.OdRatedOutputPower.Value;
                 
            }
        }

        /// <summary>
        /// Rated Maximal output power
        /// </summary>
        public float OutputPowerMaxNominal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (MyDpcRectifier.OdRatedOutputPower == null) { return 3000; }

                return MyDpcRectifier.OdRatedOutputPower.Value;
            }
        }

        /// <summary>
        ///  Rated Maximal output current
        /// </summary>
        public float OutputCurrentMaxNominal
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Fallback when no rated current object exists: 1000 / 18, about 55.56.
                if (MyDpcRectifier.OdRatedOutputCurrent == null) { return 1000.0F / 18.0F; }

                return MyDpcRectifier.OdRatedOutputCurrent.Value;
            }
        }

        /// <summary>
        /// AC input voltage of the rectifier
        /// </summary>
        public float ACInputVoltage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return MyDpcRectifier.OdAcIntegratedVoltage.Value; }
        }
        /// <summary>
        /// True if the Rectifier is in Alarm
        /// </summary>
        public bool InAlarm
        {
            // True when any of these four node flags is set; input under-voltage is not among
            // them. IsDcFailure returns this value, so the DC failure alarm also rises on
            // over-temperature and on input over-voltage, alongside the alarms that test those
            // flags.
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return MyDpcRectifier.AlarmEnvironmentalOverTemp || MyDpcRectifier.AlarmFanFailure || MyDpcRectifier.AlarmInputOverVoltage || MyDpcRectifier.AlarmOutputExternalShortCircuit; }
        }

        /// <summary>
        /// Alarm handles assigned in InitTableAlarm; each evaluates its own check method below.
        /// </summary>
        public ElementAlarm EaAcFail;
        public ElementAlarm EaDcFail;
        public ElementAlarm EaTempError;
        public ElementAlarm EaRemoteOff;

        /// <summary>
        /// Kept from InitTableData so the input voltage element stays reachable after the table is
        /// built.
        /// </summary>
        private ElementData EdInputVoltage;
        public ElementControl EcoLocateRect;
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableDescription()
        {
            // Clearing first lets the table be rebuilt on each link without leaving entries from
            // an earlier call.
            TableDescription.Clear();
            new ElementDescription(BindedEqu, 1, CStr.Gen.ProductName, CStr.Gen.ProductInfo, null, GetProductName, null, "The rectifier product name (With CAN capable rectifiers)");
            new ElementDescription(BindedEqu, 6, CStr.Gen.SerialNumber, CStr.Gen.ProductInfo, null, GetSerial, null, "The rectifier serial number");

            // Only MPPT mode changes CustomerReference; in other modes any existing value is left
            // as is.
            if (MyDpcRectifier.MyModeDpc == DpcRect.ModeDpc.Mppt)
            {
                BindedEqu.CustomerReference = "MPPT";
            }
            // The summary shows the product name (id 1) and serial number (id 6) registered above.
            BindedEqu.DescriptionIdsToDisplayInSummary = new ListOfIds { 1, 6};
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableAlarm()
        {
            // All four alarms pass 0, 0 for the same two numeric arguments; the delegate passed
            // after them decides whether the alarm is active.
            EaAcFail = new ElementAlarm(BindedEqu, 1, CStr.Rect.ACFailure, SomeEnum.SeverityType.Major, 0, 0, IsAcFailure, "The rectifier is in AC Failure.")
            {
                Fixing = "Check rectifier or AC IN"
            };

            EaDcFail = new ElementAlarm(BindedEqu, 2, CStr.Rect.DCFailure, SomeEnum.SeverityType.Major, 0, 0, IsDcFailure, "The rectifier must be replaced because of a DC Failure.")
            {
                Fixing = "Check rectifier"
            };
            EaTempError = new ElementAlarm(BindedEqu, 3, CStr.Rect.OverTemperature, SomeEnum.SeverityType.Major, 0, 0, IsOverTemperature, "The rectifier is too warm.")
            {
                Fixing = "Check rectifier temperature"
            };

            // Remote off is the only warning-level alarm here; the others are major.
            EaRemoteOff = new ElementAlarm(BindedEqu, 4, CStr.Rect.RemoteOff, SomeEnum.SeverityType.Warning, 0, 0, IsRemoteOff, "The rectifier is in remote off.")
            {
                Fixing = "Check rectifier"
            };
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableData()
        {
            TableData.Clear();

            // Ids are not contiguous; each data element keeps a fixed id regardless of which
            // optional elements below are added.
            new ElementData(BindedEqu, 1, CStr.Rect.OutputCurrent, CStr.Rect.Output, null, SomeEnum.Unit.Ampere, MyDpcRectifier.OdOutputCurrent, RecordMode.EnabledByDefault, "");
            new ElementData(BindedEqu, 3, CStr.Rect.OutputVoltage, CStr.Rect.Output, null, SomeEnum.Unit.Volt, MyDpcRectifier.OdOutputVoltage, RecordMode.EnabledByDefault, "");
            // if the limit is not  null

			if (MyDpcRectifier.OdOutputPowerLimit != null)
			{
				// Registered only when the node provides an output power limit, so id 5 may be
				// absent.
				new ElementData(BindedEqu, 5, CStr.Rect.OutputPowerMax, CStr.Rect.Output, null, SomeEnum.Unit.Watt, MyDpcRectifier.OdOutputPowerLimit, RecordMode.EnabledByDefault, "");
            }

            new ElementData(BindedEqu, 10, CStr.Rect.InputCurrent, CStr.Rect.Input, null, SomeEnum.Unit.Ampere, MyDpcRectifier.OdInputCurrent, RecordMode.EnabledByDefault, "");
          // Unlike the other readings, input voltage is disabled by default and carries a
          // description.
          EdInputVoltage=  new ElementData(BindedEqu, 11, CStr.Rect.InputVoltage, CStr.Rect.Input, null, SomeEnum.Unit.Volt, MyDpcRectifier.OdAcIntegratedVoltage,RecordMode.DisabledByDefault,"The rectifier AC Input voltage");
            new ElementData(BindedEqu, 12, CStr.Sensact.Temperature, CStr.Gen.General, null, SomeEnum.Unit.DegreeCelcius, MyDpcRectifier.OdEnvironmentTemp, RecordMode.EnabledByDefault, "");
            new ElementData(BindedEqu, 13, CStr.Rect.FanSpeed, CStr.Gen.General, null, SomeEnum.Unit.RPM, MyDpcRectifier.OdFanSpeed, RecordMode.EnabledByDefault, "");
          
            // Service time (id 15) is added only when the node exposes the run time value.
            if (MyDpcRectifier.OdRunTime2 != null)
            {
                new ElementData(BindedEqu, 15, CStr.Rect.ServiceTime, CStr.Gen.General, null, SomeEnum.Unit.hour, MyDpcRectifier.OdRunTime2, RecordMode.EnabledByDefault, "");
            }

            new ElementData(BindedEqu, 18, CStr.Sensact.HotspotTemperature, CStr.Rect.Input, null, SomeEnum.Unit.DegreeCelcius, MyDpcRectifier.OdHotspotTemp, RecordMode.EnabledByDefault, "");

            BindedEqu.DataIdsToDisplayInSummary = new ListOfIds {1, 2 };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableConfig()
        {
            // This rectifier exposes no configuration elements; the table is only emptied.
            TableConfig.Clear();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void InitTableControl()
        {

            TableControl.Clear();

            // The locate control is kept in a field; the on and off controls are only registered.
            EcoLocateRect = new ElementControl(BindedEqu, 1, CStr.Rect.LocateRectifier, CStr.Gen.Locate, null, LocateRectifier, "");
            new ElementControl(BindedEqu, 11, CStr.Rect.SetRectifierOn, CStr.Gen.General, null, OnSetRectifierOn, "");
            new ElementControl(BindedEqu, 12, CStr.Rect.SetRectifierOff, CStr.Gen.General, null, OnSetRectifierOff, "");
        }
        public ProxyDcSystemDpc ProxyDcDpc
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Resolved on every access through the rectifier's DC system, so it follows that
                // system's current proxy.
                return Rect.MyDCSystem.ProxyDcSystemDpc;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProxyRectifierDpc(Rectifier rect) : base(rect)
        { 
            // Rect is set here as well as passed to the base, since the properties, RefreshSlow
            // and the command handlers read this field.
            Rect = rect;
            Rect.Present = true;
            // Together with Present being cleared in RefreshSlow, this lets an unresponsive
            // rectifier be removed.
            Rect.AutoRemoveIfAbsent = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LinkWithCANNodeDpcRectifier(DpcRect nodeDpc)
        {
            MyDpcRectifier = nodeDpc;
            // Links the node back to this rectifier so both sides can find each other.
            MyDpcRectifier.EquipmentSimpleLink = this.Rect;

            //hard required for rectifier inside rack as delegate to get serial are overriden
            InitTableDescription();

            // Alarms, data, config and controls are built after the node is assigned, because they
            // read node values and flags during construction.
            InitTableAlarm();
            InitTableData();
            InitTableConfig();
            InitTableControl();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void RefreshSlow()
        {
            // When the node has not responded within the span given by 10000, it is flagged for
            // removal and the rectifier marked absent; any later response restores Present to
            // true.
            if (MyDpcRectifier.DeviceIsNotRespondingSince(10000)) { MyDpcRectifier.MustBeRemoved = true; Rect.Present = false; }
            else
            { Rect.Present = true; }
           
        }
        /// <summary>
        /// Node providing every reading and flag; it stays null until LinkWithCANNodeDpcRectifier
        /// runs.
        /// </summary>
        public DpcRect MyDpcRectifier;
        public Rectifier Rect;
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetProductName()
        {
            return MyDpcRectifier.GetProductName();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetSerial()
        {
            return MyDpcRectifier.GetSerial();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsAcFailure()
		{
			// AC failure is raised on input voltage out of range in either direction.
			return MyDpcRectifier.AlarmInputOverVoltage || MyDpcRectifier.AlarmInputUnderVoltage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsDcFailure()
        {
            return InAlarm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsOverTemperature()
        {
            return MyDpcRectifier.AlarmEnvironmentalOverTemp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsRemoteOff()
        {
            // StatusOnOff is returned as is, so a true status raises the remote off alarm.
            return MyDpcRectifier.StatusOnOff;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode LocateRectifier(string argument)
        {
            // The argument is ignored; the DC proxy is asked to locate by Id, and CommandExecuted
            // is returned without checking any result.
            ProxyDcDpc.Locate(Rect.Id);
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode OnSetRectifierOn(string argument)
        {
            // The flag is inverted relative to the command name: false turns the rectifier on and
            // true turns it off, matching IsRemoteOff, where a true status means off.
            ProxyDcDpc.SetOnOff(Rect.Id, false);
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private SomeEnum.SetValueCode OnSetRectifierOff(string argument)
        {
            ProxyDcDpc.SetOnOff(Rect.Id, true);
            return SomeEnum.SetValueCode.CommandExecuted;
        }
    }
}
