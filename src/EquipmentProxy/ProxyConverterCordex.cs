/*
 * Exposes one converter node on the CAN bus to the monitoring layer as tables of product info,
 * live measurements, controls and alarms. The proxy is built from a Converter, and
 * LinkWithCANNodeConverter later attaches the NodeConverterCordex and rebuilds the tables through
 * MyConverter. Every table entry reads the node through a lambda, so it shows whatever
 * MyCANConverter holds when it is read, not when the table was built. RefreshSlow updates presence
 * and, when the node flags an alarm change, sends it a request. Each command to the node is an
 * 8-byte frame passed to RpdoSend with the node id and 2.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentProxy
{
    public class ProxyConverterCordex : ProxyEquipment
    {
        /// <summary>
        /// Stays null until LinkWithCANNodeConverter assigns it; RefreshPresence treats null as not
        /// present.
        /// </summary>
        public NodeConverterCordex MyCANConverter;
        private readonly CordexBooleanSettings _cordexBooleanSettings;
        /// <summary>
        /// Resolved through MyConverter.MyDCSystemConverter on every read rather than cached, so it
        /// follows whatever DC system the converter belongs to at that moment.
        /// </summary>
        public ProxyDcSystemConverterCordex ProxyDcConverter => MyConverter.MyDCSystemConverter.ProxyDCSystemConverterCordex;
        public Converter MyConverter;

        #region CASH_ALARM_TABLES
        public ElementControl EcoLocateRect;
        public ElementControl EcoChangePhase;
        public uint moduleDelay;

        public ElementAlarm ConverterFailAlarm;
        public ElementAlarm ConverterMinorAlarm;
        public ElementAlarm VoltageInputHighAlarm;
        public ElementAlarm VoltageInputLowAlarm;
        public ElementAlarm FanFailAlarm;
        public ElementAlarm CurrentLimitAlarm;
        public ElementAlarm OverTemperatureAlarm;
        public ElementAlarm TemperatureSensorFailAlarm;
        public ElementAlarm SoftstartAlarm;
        public ElementAlarm OutputCurrentLowAlarm;
        public ElementAlarm CommsLostAlarm;
        public ElementAlarm OutputFuseOpenAlarm;
        public ElementAlarm VoltageInputFailAlarm;
        public ElementAlarm ModuleFailAlarm;
        public ElementAlarm OvpShutdownAlarm;
        public ElementAlarm ThermalShutdownAlarm;
        public ElementAlarm InputVoltageShutdownAlarm;
        public ElementAlarm NoOutputPowerAlarm;
        public ElementAlarm StartupPendingAlarm;
        public ElementAlarm FuseVoltageInvalidAlarm;
        public ElementAlarm AmbientTemperatureInvalidAlarm;
        public ElementAlarm OutputCurrentInvalidAlarm;
        public ElementAlarm AuxillaryInputAlarm;
        public ElementAlarm HeatsinkTemperatureInvalidAlarm;
        public ElementAlarm InputVoltageInvalidAlarm;
        public ElementAlarm OutputVoltageInvalidAlarm;
        public ElementAlarm FanFailShutdownAlarm;
        public ElementAlarm OutputVoltageFoldbackAlarm;
        public ElementAlarm SubConverterNFailedAlarm;
        #endregion

        /// <summary>
        /// Stores the converter before anything reads MyConverter, sets the boolean settings word
        /// to 32, and loads the site configuration into the bound equipment with false as the
        /// second argument.
        /// </summary>
        public ProxyConverterCordex(Converter conv) : base(conv)
        {
            _cordexBooleanSettings = new CordexBooleanSettings();

            MyConverter = conv;
            _cordexBooleanSettings.BooleanSettings = 32u;
            BindedEqu.LoadEquipmentConfiguration(CompasMonitoringGlobals.SiteConfig, false);
        }

        /// <summary>
        /// Passes 10 * 1000 = 10000 as the no-response threshold; IsActive is simply the inverse of
        /// this.
        /// </summary>
        public bool CommsLost => MyCANConverter.DeviceIsNotRespondingSince(10 * 1000);
        public bool IsActive => !CommsLost;

        /// <summary>
        /// Entries use the fixed ids 1, 4, 5 and 21 rather than a running counter, so each keeps
        /// its id if another is added or removed.
        /// </summary>
        public override void InitTableDescription()
        {
            #region CASH_PRODUCT_INFO

            new ElementDescription
            (BindedEqu, 1, "Product Name", "Product Info", "", () => { return MyCANConverter.DeviceName.GetEntryAsString(); }, null, "The product name of the converter.", SomeEnum.LicOptions.Asset);

            new ElementDescription
            (BindedEqu, 4, "Firmware Version", "Product Info", "", () => { return MyCANConverter.SoftwareVersion.GetEntryAsString(); }, null, "The version of the firmware running on the converter.", SomeEnum.LicOptions.Asset);

            // Reports "unknown" while the node has no LSS info, instead of reading the
            // serial-number entry.
            new ElementDescription
            (BindedEqu, 5, "Serial Number", "Product Info", "", () => { return MyCANConverter.InfoCO.LssInfo == null ? "unknown" : MyCANConverter.TextSerialNumber.GetEntryAsString(); }, null, "Serial Number", SomeEnum.LicOptions.Asset);

            new ElementDescription
            (BindedEqu, 21, "CAN Node Id", "CAN Bus", "", () =>
             {
                 // The CAN channel is prefixed only when more than one physical channel exists,
                 // because the node id alone is then ambiguous; e.g. driver 1 and node 12 give
                 // "CAN1:12", while a single channel gives "12".
                 if (CompasMonitoringGlobals.PhysicalCANChannels.Count > 1)
                 {
                     return "CAN" + MyCANConverter.CANOpen.CANDriverID + ":" + MyCANConverter.MyNodeId.ToString(CompasStaticVars.TheCultureInfo);
                 }
                 return MyCANConverter.MyNodeId.ToString(CompasStaticVars.TheCultureInfo);
             }, null, "The identifier of the device on the CAN bus.", SomeEnum.LicOptions.Basic);

            #endregion
        }
        /// <summary>
        /// Ids come from a counter starting at 1, so the six entries get 1 to 6 in the order
        /// written here; inserting an entry shifts the ids of every later one.
        /// </summary>
        public override void InitTableData()
        {
            uint idt = 1;

            #region OUTPUT
            // Each entry gets two readers: a display string with one decimal place (12.34 becomes
            // "12.3") and the raw numeric value.
            new ElementData
            (BindedEqu, idt++, "Output Current", "Output", "", SomeEnum.Unit.Ampere, () => { return MyCANConverter.OutputCurrent.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return MyCANConverter.OutputCurrent.Value; }, false, "The current delivered by the converter");

            new ElementData
            (BindedEqu, idt++, "Output Voltage", "Output", "", SomeEnum.Unit.Volt, () => { return MyCANConverter.OutputVoltage.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return MyCANConverter.OutputVoltage.Value; }, false, "The voltage delivered by the converter");

            new ElementData
            (BindedEqu, idt++, "Captured Output Current", "Output", "", SomeEnum.Unit.Ampere, () => { return MyCANConverter.CapturedOutputCurrent.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return MyCANConverter.CapturedOutputCurrent.Value; }, false, "The voltage delivered by the converter");

            #endregion OUTPUT

            #region INPUT

            new ElementData
            (BindedEqu, idt++, "Input Voltage", "Input", "", SomeEnum.Unit.Volt, () => { return MyCANConverter.InputVoltage.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return MyCANConverter.InputVoltage.Value; }, false, "The voltage delivered by the converter");
            #endregion

            new ElementData
            (BindedEqu, idt++, "Intake Temperature", "Temperature", "", SomeEnum.Unit.Volt, () => { return MyCANConverter.IntakeTemperature.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return MyCANConverter.IntakeTemperature.Value; }, false, "The voltage delivered by the converter");

            new ElementData
            (BindedEqu, idt++, "Exhaust Temperature", "Temperature", "", SomeEnum.Unit.Volt, () => { return MyCANConverter.ExhauseTemperature.Value.ToString("F1", CompasStaticVars.TheNumberFormat); }, () => { return MyCANConverter.ExhauseTemperature.Value; }, false, "The voltage delivered by the converter");
        }

        /// <summary>
        /// Adds no configuration entries for this equipment.
        /// </summary>
        public override void InitTableConfig()
        {
        }
        public override void InitTableControl()
        {
            // The control table is emptied first, so each call rebuilds it from scratch.
            TableControl.Clear();
            new ElementControl
            (BindedEqu, 1, "Locate Converter", "Locate", "", (value) =>
             {
                 ProxyDcConverter.ClearLocateConverters();
                 ProxyDcConverter.Locate(MyConverter.Id);
                 return SomeEnum.SetValueCode.CommandExecuted;
             }, "", false, null
            );
            // The seven alarm-byte entries are gathered in order so the loop can pick byte i with
            // index i - 1.
            List<OdEntInt> listAlarmByte = new List<OdEntInt>();
            listAlarmByte.Add(MyCANConverter.AlarmByte1);
            listAlarmByte.Add(MyCANConverter.AlarmByte2);
            listAlarmByte.Add(MyCANConverter.AlarmByte3);
            listAlarmByte.Add(MyCANConverter.AlarmByte4);
            listAlarmByte.Add(MyCANConverter.AlarmByte5);
            listAlarmByte.Add(MyCANConverter.AlarmByte6);
            listAlarmByte.Add(MyCANConverter.AlarmByte7);
            // The fake-alarm controls take ids 10 to 16, one per alarm byte 1 to 7, which keeps
            // them clear of the locate control's id 1.
            uint idt = 10;
            for (int i = 1; i <= 7; i++)
            {
                string wStr = "Fake Alarm Byte " + i;
                // mask and alarmByte are declared inside the loop body, so each iteration's
                // delegates capture their own copies; declared outside, all seven controls would
                // write to the last byte.
                uint mask = 0;
                OdEntInt alarmByte = listAlarmByte[i - 1];
                new ElementControl
                (BindedEqu, idt++, wStr, "Fake Alarms", "",
                 delegate (string value)
                 {
                     // The text is parsed with 0 and 0xFF as the bounds, and the result is checked
                     // through TrySet; anything other than Ok returns BadArgument and leaves the
                     // alarm byte untouched.
                     if (TrySet(SomeFunctions.TryParseAndWriteUInt(value, ref mask, 0, 0xFF)) != SomeEnum.SetValueCode.Ok)
                     {
                         return SomeEnum.SetValueCode.BadArgument;
                     }
                     // The parsed mask is injected as the byte's emulated value, so each set bit
                     // raises the matching alarm without the hardware reporting it.
                     alarmByte.EmulValue((int)mask);
                     return SomeEnum.SetValueCode.Ok;
                 },
                 "Enter value between 0 to 0xFF to fake active alarms.",
                 true,
                 delegate ()
                 {
                     // The read-back shows the entry's current value, so a faked value can be
                     // checked after it is set.
                     return alarmByte.CoEntValue.ToString(CompasStaticVars.TheNumberFormat);
                 },
                 SomeEnum.LicOptions.UnderDev
                );
            }
        }

        /// <summary>
        /// The node must be assigned before InitTableAll is called, because the table lambdas and
        /// the alarm predicates dereference MyCANConverter. The back-link lets the node reach its
        /// equipment.
        /// </summary>
        public void LinkWithCANNodeConverter(NodeConverterCordex nodeCor)
        {
            MyCANConverter = nodeCor;
            MyCANConverter.EquipmentSimpleLink = MyConverter;
            MyConverter.InitTableAll();
        }

        /// <summary>
        /// Copies the node's availability into the converter's Present flag, falling back to false
        /// while no node is linked.
        /// </summary>
        public void RefreshPresence()
        {
            if (MyCANConverter != null)
            {
                MyConverter.Present = MyCANConverter.IsAvailable;
            }
            else
            {
                MyConverter.Present = false;
            }
        }

        /// <summary>
        /// Presence is refreshed first, and an alarm-vector request goes out only when the node
        /// flags a change, so no frame is sent while the alarms are steady.
        /// </summary>
        public override void RefreshSlow()
        {
            RefreshPresence();
            if (MyCANConverter.IsAlarmChanged == true)
            {
                AskAlarmVectorRefresh();
            }
        }

        public void AskAlarmVectorRefresh()
        {
            // Only the first byte is set; a new byte array is zero-filled, so the other seven
            // bytes are sent as 0.
            Byte[] wData = new Byte[8];
            wData[0] = 69;
            MyCANConverter.CANOpen.RpdoSend(MyCANConverter.MyNodeId, 2, wData);
        }

        public void AdjustVoltage(float offsetAdjustement)
        {
            // A zero offset sends nothing. Otherwise the offset is scaled by 100 into the second
            // byte, e.g. 0.5 becomes 50.
            if (offsetAdjustement != 0)
            {
                Byte[] wData = new Byte[8];
                wData[0] = 4;
                wData[1] = (byte)(offsetAdjustement * 100);
                MyCANConverter.CANOpen.RpdoSend(MyCANConverter.MyNodeId, 2, wData);
            }
        }

        /// <summary>
        /// The command is in the first byte; the second byte is written as 0 explicitly even though
        /// the new array already holds zeros.
        /// </summary>
        public void Locate()
        {
            Byte[] wData = new Byte[8];
            wData[0] = 63;
            wData[1] = 0;
            MyCANConverter.CANOpen.RpdoSend(MyCANConverter.MyNodeId, 2, wData);
        }

        /// <summary>
        /// The table is cleared and refilled with alarm ids 1 to 29 in the order written, so
        /// reordering lines renumbers the alarms. Each alarm is also kept in its own field so other
        /// code can reach it, and its predicate reads a flag from MyCANConverter each time it is
        /// evaluated.
        /// </summary>
        public override void InitTableAlarm()
        {
            uint idt = 1;
            TableAlarm.Clear();
            ConverterFailAlarm = new ElementAlarm(BindedEqu, idt++, "Converter Fail", SomeEnum.SeverityType.Major, 0, 0, () => { return MyCANConverter.InModuleFailAlarm; }, "The converter must be replaced because of a DC Failure.");
            ConverterMinorAlarm = new ElementAlarm(BindedEqu, idt++, "Minor Problem", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InMinorAlarm; });
            VoltageInputHighAlarm = new ElementAlarm(BindedEqu, idt++, "Voltage Input High", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InInputVoltageHighAlarm; });
            VoltageInputLowAlarm = new ElementAlarm(BindedEqu, idt++, "Voltage Input Low", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InInputVoltageLowAlarm; });
            FanFailAlarm = new ElementAlarm(BindedEqu, idt++, "Fan Fail", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InFanFailAlarm; });
            CurrentLimitAlarm = new ElementAlarm(BindedEqu, idt++, "Current Limit", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InCurrentLimitAlarm; });
            OverTemperatureAlarm = new ElementAlarm(BindedEqu, idt++, "Over Temperature", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InOverTempFoldBackAlarm; });
            TemperatureSensorFailAlarm = new ElementAlarm(BindedEqu, idt++, "Temperature Sensor Fail", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InTempSensorFailAlarm; });
            SoftstartAlarm = new ElementAlarm(BindedEqu, idt++, "Soft Start", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InSoftstartAlarm; });
            OutputCurrentLowAlarm = new ElementAlarm(BindedEqu, idt++, "Output Current Low", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InOutputCurrentLowAlarm; });
            CommsLostAlarm = new ElementAlarm(BindedEqu, idt++, "Comms Lost", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InCommsLostAlarm; });
            OutputFuseOpenAlarm = new ElementAlarm(BindedEqu, idt++, "Output Fuse Open", SomeEnum.SeverityType.Major, 0, 0, () => { return MyCANConverter.InOutputFuseOpenAlarm; });
            VoltageInputFailAlarm = new ElementAlarm(BindedEqu, idt++, "Voltage Input Fail", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InInputVoltageFailAlarm; });
            ModuleFailAlarm = new ElementAlarm(BindedEqu, idt++, "Module Fail", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InModuleFailAlarm; });
            OvpShutdownAlarm = new ElementAlarm(BindedEqu, idt++, "OVP Shutdown", SomeEnum.SeverityType.Major, 0, 0, () => { return MyCANConverter.InOvpShutdownAlarm; });
            ThermalShutdownAlarm = new ElementAlarm(BindedEqu, idt++, "Thermal Shutdown", SomeEnum.SeverityType.Major, 0, 0, () => { return MyCANConverter.InThermalShutdownAlarm; });
            InputVoltageShutdownAlarm = new ElementAlarm(BindedEqu, idt++, "Input Voltage Shutdown", SomeEnum.SeverityType.Major, 0, 0, () => { return MyCANConverter.InInputVoltageFailAlarm; });
            NoOutputPowerAlarm = new ElementAlarm(BindedEqu, idt++, "No Output Power", SomeEnum.SeverityType.Major, 0, 0, () => { return MyCANConverter.InNoOutputPowerAlarm; });
            StartupPendingAlarm = new ElementAlarm(BindedEqu, idt++, "Startup Pending", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InStartupPendingAlarm; });
            FuseVoltageInvalidAlarm = new ElementAlarm(BindedEqu, idt++, "Fuse Voltage Invalid", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InFuseVoltageInvalidAlarm; });
            AmbientTemperatureInvalidAlarm = new ElementAlarm(BindedEqu, idt++, "Ambient Temperature Invalid", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InAmbientTempInvalidAlarm; });
            OutputCurrentInvalidAlarm = new ElementAlarm(BindedEqu, idt++, "Output Current Invalid", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InOutputCurrentInvalidAlarm; });
            AuxillaryInputAlarm = new ElementAlarm(BindedEqu, idt++, "Auxilary Input", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InAuxVoltageInvalidAlarm; });
            HeatsinkTemperatureInvalidAlarm = new ElementAlarm(BindedEqu, idt++, "Heatsink Temperature Invalid", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InHeatsinkTempInvalidAlarm; });
            InputVoltageInvalidAlarm = new ElementAlarm(BindedEqu, idt++, "Input Voltage Invalid", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InInputVoltageInvalidAlarm; });
            OutputVoltageInvalidAlarm = new ElementAlarm(BindedEqu, idt++, "Output Voltage Invalid", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.InOutputVoltageInvalidAlarm; });
            FanFailShutdownAlarm = new ElementAlarm(BindedEqu, idt++, "Fan Fail Shutdown", SomeEnum.SeverityType.Major, 0, 0, () => { return MyCANConverter.InFanFailShutdownAlarm; });
            OutputVoltageFoldbackAlarm = new ElementAlarm(BindedEqu, idt++, "Output Voltage Foldback", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.OutputVoltageFoldbackAlarm; });
            SubConverterNFailedAlarm = new ElementAlarm(BindedEqu, idt++, "Sub Converter N Fail", SomeEnum.SeverityType.Minor, 0, 0, () => { return MyCANConverter.ScNFailedAlarm; });
        }
    }
}
