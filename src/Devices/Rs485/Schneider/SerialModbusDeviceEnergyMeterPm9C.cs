/*
 * Sets up one model of Modbus energy meter: it declares which holding registers hold each
 * measurement and how their raw values are scaled, then offers five reset commands. Both
 * constructors let the base class run first and then build the same register map, so every
 * instance reads the same addresses. Each reset control queues a one-register write to address
 * 200, which the base class sends on its next update. Integration finds the inventory's energy
 * meter equipment for this device, builds the tables and links them to it.
 */
using ZalmeMex.Inventory;
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Devices.Rs485.EnergyMeter;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.CStr;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Devices.Rs485.Schneider
{
    public class SerialModbusDeviceEnergyMeterPm9C : SerialModbusDeviceEnergyMeter, IManageMyIntegration
    {
        /// <summary>
        /// Builds the device from its stored RS-485 info; the register map is set up only after the
        /// base constructor has run.
        /// </summary>
        public SerialModbusDeviceEnergyMeterPm9C(DeviceInfoRs485 info, CompasGlobals compasMonitoringGlobals)
            : base(info, compasMonitoringGlobals) 
        {
            InitiateRegisteryData();
        }

        /// <summary>
        /// Builds the device from a Modbus driver and bus address and passes the fixed model string
        /// to the base class.
        /// </summary>
        public SerialModbusDeviceEnergyMeterPm9C(IModbusDriver aConode, byte address, CompasGlobals compasMonitoringGlobals)
            : base(aConode, address, "PM9C", compasMonitoringGlobals) 
        {
            InitiateRegisteryData();
        }

        /// <summary>
        /// Fills MeterEntries with entries backed by registers, grouped into three tables that are
        /// each polled at the slow refresh period. An entry of length 2 spans two consecutive
        /// 16-bit registers; an entry of length 1 uses a single register.
        /// </summary>
        private void InitiateRegisteryData()
        {
            // Turns the raw value read from register 102 into a wiring mode; for example, a
            // reading of 3 maps to single-phase line-to-neutral. Values outside 0 to 3 have no
            // mapping here.
            MeterEntries.ModeMapping = new Dictionary<uint, ZalmeMex.Elements.SomeEnum.MeterMode>
            {
                {3, Elements.SomeEnum.MeterMode.MonophaseLN},
                {1, Elements.SomeEnum.MeterMode.TriphaseLLL},
                {0, Elements.SomeEnum.MeterMode.TriphaseLLLN},
                {2, Elements.SomeEnum.MeterMode.TriphaseLLL2i}
            };
            ModbusHoldingRegTable regTree = new ModbusHoldingRegTable(this, 102, 1, MeterEntries.RefreshSpeedMsSlow);
            MeterEntries.Mode = regTree.RegisterEntryUint(102, 1, Entry.SomeDelegatesBytesToUint.UintNothingFromUshort);

            // A single block of 60 registers, addresses 1000 to 1059, covers every measurement
            // below; the last entry starts at 1054 and ends at 1055, so all of them fit.
            regTree = new ModbusHoldingRegTable(this, (ushort)1000, 60, MeterEntries.RefreshSpeedMsSlow);
            // Currents and voltages are divided by 1000, so a raw 230500 becomes 230.5.
            MeterEntries.I1 = regTree.RegisterEntryFloat(1000, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy1000FromUint);
            MeterEntries.I2 = regTree.RegisterEntryFloat(1002, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy1000FromUint);
            MeterEntries.I3 = regTree.RegisterEntryFloat(1004, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy1000FromUint);
            MeterEntries.In = regTree.RegisterEntryFloat(1006, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy1000FromUint);
            MeterEntries.U12 = regTree.RegisterEntryFloat(1008, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy1000FromUint);
            MeterEntries.U23 = regTree.RegisterEntryFloat(1010, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy1000FromUint);
            MeterEntries.U31 = regTree.RegisterEntryFloat(1012, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy1000FromUint);
            MeterEntries.U1N = regTree.RegisterEntryFloat(1014, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy1000FromUint);
            MeterEntries.U2N = regTree.RegisterEntryFloat(1016, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy1000FromUint);
            MeterEntries.U3N = regTree.RegisterEntryFloat(1018, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy1000FromUint);
            // Frequency is divided by 100: a raw 5002 gives 50.02.
            MeterEntries.Frequencyi = regTree.RegisterEntryFloat(1020, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy100FromUint);
            // Power factor and the total and per-phase active and reactive powers use the signed
            // conversion, so negative readings keep their sign through the division by 100.
            MeterEntries.PowerFactorToti = regTree.RegisterEntryFloat(1028, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy100FromInt);
            MeterEntries.Ptoti = regTree.RegisterEntryFloat(1022, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy100FromInt);
            MeterEntries.Pi1 = regTree.RegisterEntryFloat(1044, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy100FromInt);
            MeterEntries.Pi2 = regTree.RegisterEntryFloat(1046, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy100FromInt);
            MeterEntries.Pi3 = regTree.RegisterEntryFloat(1048, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy100FromInt);
            MeterEntries.Qtoti = regTree.RegisterEntryFloat(1024, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy100FromInt);
            MeterEntries.Qi1 = regTree.RegisterEntryFloat(1050, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy100FromInt);
            MeterEntries.Qi2 = regTree.RegisterEntryFloat(1052, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy100FromInt);
            MeterEntries.Qi3 = regTree.RegisterEntryFloat(1054, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy100FromInt);
            // Energy counters are taken as read, with no scaling.
            MeterEntries.EnergyActiveImportGlobal = regTree.RegisterEntryFloat(1038, 2, Entry.SomeDelegatesBytesToFloat.FloatNothing);
            MeterEntries.EnergyReactiveImportGlobal = regTree.RegisterEntryFloat(1040, 2, Entry.SomeDelegatesBytesToFloat.FloatNothing);
            MeterEntries.EnergyActiveImportGlobalResetable = regTree.RegisterEntryFloat(1042, 2, Entry.SomeDelegatesBytesToFloat.FloatNothing);
            // Peak power and operating time are read as unsigned and divided by 100.
            MeterEntries.Pmax = regTree.RegisterEntryFloat(1034, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy100FromUint);
            MeterEntries.OperatingTime = regTree.RegisterEntryFloat(1036, 2, Entry.SomeDelegatesBytesToFloat.FloatDivideBy100FromUint);

            // Registers 100 and 101 are read together as a two-register block.
            regTree = new ModbusHoldingRegTable(this, (ushort)100, 2, MeterEntries.RefreshSpeedMsSlow);
            ModbusHoldingRegEntFloat  buff = regTree.RegisterEntryFloat(100, 1, Entry.SomeDelegatesBytesToFloat.FloatNothingFromUshort);
            // The current transformer ratio is shown with no decimals.
            buff.FormatString = "F0";
            MeterEntries.CurrentTransformerRatio = buff;
            // The voltage ratio comes from a single register divided by 10, so 25 reads as 2.5.
            MeterEntries.VoltageTransformerRatio = regTree.RegisterEntryFloat(101, 1, Entry.SomeDelegatesBytesToFloat.FloatDivideBy10FromUshort);
        }

        #region abstracts

        /// <summary>
        /// Adds the five reset controls with ids 10 to 14 to the reset group; each id is bound to
        /// the handler of the same name.
        /// </summary>
        protected override void AddDeviceSpecificTables()
        {
            LinkableElements.ElementControl(10, InternalStr.New("Reset Active Energy Partial Counter"), CStrEnergyMeter.GroupConfigReset, null, ResetActiveEnergyPartialCounter, "Reset active energy partial counter", null);
            LinkableElements.ElementControl(11, InternalStr.New("Reset Reactive Energy Total Counter"), CStrEnergyMeter.GroupConfigReset, null, ResetReactiveEnergyTotalCounter, "Reset reactive energy total counter", null);
            LinkableElements.ElementControl(12, InternalStr.New("Reset Operating Time Counter"), CStrEnergyMeter.GroupConfigReset, null, ResetOperatingTimeCounter, "Reset operating time counter", null);
            LinkableElements.ElementControl(13, InternalStr.New("Reset Maximum Power Demand"), CStrEnergyMeter.GroupConfigReset, null, ResetMaximumPowerDemand, "Reset maximum power demand", null);
            LinkableElements.ElementControl(14, InternalStr.New("Reset All"), CStrEnergyMeter.GroupConfigReset, null, ResetAll, "Reset active energy partial counter, reactive energy total counter, operating time counter, maximum power demand", null);
        }


        /// <summary>
        /// Finds the energy meter equipment for this device's info, builds the tables, links them
        /// to that equipment and tags it with the model string; it returns true in every case.
        /// </summary>
        public override bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
        {
            EnergyMeterEqu equ = inventoryMgr.GetEnergyMeterFromDevInfo(InfoRs485);
            CreateTables();
            LinkWithEquipment(equ);
            equ.AddStandardEquipmentDescriptionReference((uint)0, 0, "PM9C");
            return true;
        }

        #endregion abstract


        #region Reset

        /// <summary>
        /// Each reset handler only queues a write of one value to register 200 and returns
        /// CommandExecuting at once. The caller therefore learns that the command is pending, not
        /// whether the meter accepted it.
        /// </summary>
        SomeEnum.SetValueCode ResetActiveEnergyPartialCounter(string ent)
        {
            SendRequestOnNextUpdate(200, new ushort[] { 1 });
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        SomeEnum.SetValueCode ResetReactiveEnergyTotalCounter(string ent)
        {
            SendRequestOnNextUpdate(200, new ushort[] { 2 });
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        SomeEnum.SetValueCode ResetOperatingTimeCounter(string ent)
        {
            SendRequestOnNextUpdate(200, new ushort[] { 8 });
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        SomeEnum.SetValueCode ResetMaximumPowerDemand(string ent)
        {
            SendRequestOnNextUpdate(200, new ushort[] { 16 });
            return SomeEnum.SetValueCode.CommandExecuting;
        }

        /// <summary>
        /// Makes the same queued write as the other handlers, using the value bound to the Reset
        /// All control.
        /// </summary>
        SomeEnum.SetValueCode ResetAll(string ent)
        {
            SendRequestOnNextUpdate(200, new ushort[] { (ushort)4096 });
            return SomeEnum.SetValueCode.CommandExecuting;
        }


        #endregion

    }
}
