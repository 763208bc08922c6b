/*
 * Polls a ground-insulation and voltage monitor over serial Modbus and exposes its readings,
 * thresholds and alarm states as monitoring elements. The constructor declares three register
 * tables: measures from 1000, thresholds from 3005 and the device name from 9800. It also creates
 * the two alarm-status entries and, outside emulation mode, hands the device to the shared Modbus
 * driver. Site integration links the device to a sensors-and-actuators equipment and only then
 * builds the elements on that link. Each second the standard Modbus refresh runs, then the
 * insulation and voltage alarm-info registers are decoded into the status entries read by the
 * alarms and State data points.
 */
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.Unit;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Inventory;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Devices.Rs485.Bender
{
    public class IsoGen : SerialModbusDevice, IManageMyIntegration
	{
        #region enum
		/// <summary>
		/// Ordered so each member's position equals the 3-bit code GetAlarmType decodes (0 NoAlarm,
		/// 1 Prewarning, 2 DeviceError, 4 Warning, 5 Alarm); Reserved holds position 3 and also
		/// catches codes 6 and 7.
		/// </summary>
		public enum EBenderAlarmType
        {
            NoAlarm,
            Prewarning,
            DeviceError,
            Reserved,
            Warning,
            Alarm,            
        }
        #endregion

        #region Serial constant
        public const string Identifier = "IsoGen";
        #endregion

        #region Reg
        // 1000
        private ModbusHoldingRegEntFloat _entInsulationResistance;
         // 1002
        private ModbusHoldingRegEntUint _entInsulationResistanceAlarmInfo;
         // 1008
        private ModbusHoldingRegEntFloat _entUn;
        /// <summary>
        /// Alarm-info word for Un, one register at 1010 right after the two-register Un float at
        /// 1008.
        /// </summary>
        private ModbusHoldingRegEntUint _entUnAlarmInfo;

        // 1016
        private ModbusHoldingRegEntFloat _entUl1n;
        private ModbusHoldingRegEntFloat _entUl2n;

        // 3005
        private ModbusHoldingRegEntUint _entCfPreAlarmValueResistanceR1;
         // 3007
        private ModbusHoldingRegEntUint _entCfAlarmValueResistanceR2;

        //9800
        private ModbusHoldingRegEntText _entDeviceName;
        #endregion

        #region entry
        // Track device alarm
        EntStringEnum<EBenderAlarmType> EntAlarmStatusImpedance;
        /// <summary>
        /// Both are created in the constructor and reassigned each second; the State elements and
        /// alarm predicates hold these instances, so they must exist before CreateTables runs.
        /// </summary>
        EntStringEnum<EBenderAlarmType> EntAlarmStatusUn;
        #endregion


        /// <summary>
        /// Each float entry takes two 16-bit registers and each alarm-info or threshold entry takes
        /// one, so 1000-1001 is the resistance and 1002 its alarm word.
        /// </summary>
        private void InitiateRegisteryData()
		{
            // One read table of 30 registers starting at 1000; every measure entry below, the last
            // ending at 1025, lies inside it.
            ModbusHoldingRegTable holdingRegTableMeasure = new ModbusHoldingRegTable(this, 1000, 30, 2000);
            _entInsulationResistance = holdingRegTableMeasure.RegisterEntryFloat(1000, 2, SomeDelegatesBytesToFloat.FloatNothing);
            _entInsulationResistanceAlarmInfo = holdingRegTableMeasure.RegisterEntryUint(1002, 1, SomeDelegatesBytesToUint.UintNothingFromUshort);
            _entUn = holdingRegTableMeasure.RegisterEntryFloat(1008, 2, SomeDelegatesBytesToFloat.FloatNothing);
            _entUnAlarmInfo = holdingRegTableMeasure.RegisterEntryUint(1010, 1, SomeDelegatesBytesToUint.UintNothingFromUshort);       
            holdingRegTableMeasure.RegisterEntryFloat(1012, 2, SomeDelegatesBytesToFloat.FloatNothing);
            _entUl1n = holdingRegTableMeasure.RegisterEntryFloat(1016, 2, SomeDelegatesBytesToFloat.FloatNothing);
            _entUl2n = holdingRegTableMeasure.RegisterEntryFloat(1020, 2, SomeDelegatesBytesToFloat.FloatNothing);
            holdingRegTableMeasure.RegisterEntryFloat(1024, 2, SomeDelegatesBytesToFloat.FloatNothing);

            // The thresholds at 3005 and 3007 are single registers read together in one
            // 10-register table.
            ModbusHoldingRegTable holdingRegTableConfigurationFile = new ModbusHoldingRegTable(this, 3005, 10, 5000);
            _entCfPreAlarmValueResistanceR1 = holdingRegTableConfigurationFile.RegisterEntryUint(3005, 1, SomeDelegatesBytesToUint.UintNothingFromUshort);  
            _entCfAlarmValueResistanceR2 = holdingRegTableConfigurationFile.RegisterEntryUint(3007, 1, SomeDelegatesBytesToUint.UintNothingFromUshort);
            
            ModbusHoldingRegTable holdingRegTableSerial = new ModbusHoldingRegTable(this, 9800, 10, 60000);
            // Ten registers give room for 20 ASCII characters, two per 16-bit register.
            _entDeviceName = holdingRegTableSerial.RegisterEntryText(9800, 10, Encoding.ASCII);	
		}

        /// <summary>
        /// Static and shared by every instance and both status entries; it gives each alarm type
        /// the text shown by the State data points.
        /// </summary>
        public static Dictionary <EBenderAlarmType, IStrPtr> DicoAlarmsStatus = new Dictionary<EBenderAlarmType, IStrPtr>()
        {
            { EBenderAlarmType.NoAlarm, InternalStr.New("NoAlarm") },
            { EBenderAlarmType.Prewarning, InternalStr.New("PreWarning") },
            { EBenderAlarmType.DeviceError, InternalStr.New("DeviceError") },
            { EBenderAlarmType.Reserved, InternalStr.New("Reserved") },
            { EBenderAlarmType.Warning, InternalStr.New("Warning") },
            { EBenderAlarmType.Alarm, InternalStr.New("Alarm") },
        };

        #region FactoryCyclopsDeviceBase
        /// <summary>
        /// Builds a device only when the inventory type equals Identifier and returns null for any
        /// other type.
        /// </summary>
        public static SerialDevice CreateIfMatchDefault(DeviceInfoRs485 info, CompasGlobals compasGlobals)
        {
            if (info.Type == Identifier) return new IsoGen(info, compasGlobals);
            return null;
        } 
        #endregion        

        #region Tables init
        /// <summary>
        /// The alarm code sits in bits 8-10 of the alarm-info word; the shift drops the low byte
        /// and the 0x7 mask drops every bit above bit 10.
        /// </summary>
        private EBenderAlarmType GetAlarmType(ModbusHoldingRegEntUint reg)
        {
            // Example: 0x0401 >> 8 is 0x04, and 0x04 & 0x7 is 4, so Warning; 0x0500 gives 5, so
            // Alarm.
            int alarmType = ((int)reg.Value >> 8) & 0x7;
            switch (alarmType)
            {
                case 0: return EBenderAlarmType.NoAlarm;
                case 1: return EBenderAlarmType.Prewarning;
                case 2: return EBenderAlarmType.DeviceError;
                case 4: return EBenderAlarmType.Warning;
                case 5: return EBenderAlarmType.Alarm;
                default: return EBenderAlarmType.Reserved;
            }
        }
        #endregion

        #region CreateTables
        /// <summary>
        /// Every element is attached to EquipmentSimpleLink, so this needs the link made in
        /// TryToIntegrateInSite; ids repeat across element kinds (11 and 12 for data and alarms, 21
        /// for a description and a data point).
        /// </summary>
        public override void CreateTables()
        {  
            EquipmentSimpleLink.AddStandardEquipmentDescriptionReference(11, 12, "Bender");
            new ElementDescription(EquipmentSimpleLink, 21, CStrGeneric.Model, CStrGeneric.Description, null, _entDeviceName);

            new ElementData(EquipmentSimpleLink, 11, CStrGeneric.Resistance, CStrGeneric.GroundInsulation, null, Unit.Ohm, _entInsulationResistance, RecordMode.EnabledByDefault);
            new ElementData(EquipmentSimpleLink, 12, CStrGeneric.State, CStrGeneric.GroundInsulation, null, Unit.NoneString, EntAlarmStatusImpedance, RecordMode.DisabledByDefault);
            new ElementData(EquipmentSimpleLink, 15, InternalStr.New("R Pre-Alarm Threshold"), CStrGeneric.GroundInsulation, null, Unit.KiloOhm, _entCfPreAlarmValueResistanceR1, RecordMode.DisabledByDefault);
            new ElementData(EquipmentSimpleLink, 16, InternalStr.New("R Alarm Threshold"), CStrGeneric.GroundInsulation, null, Unit.KiloOhm, _entCfAlarmValueResistanceR2, RecordMode.DisabledByDefault);

            // The Major alarm covers Alarm or DeviceError and the Minor pre-alarm covers Warning
            // or Prewarning; NoAlarm and Reserved raise neither, and the Un status feeds no alarm.
            ElementAlarm ealInsulationResistance = new ElementAlarm(EquipmentSimpleLink, 11, InternalStr.New("Alarm"), CStrGeneric.GroundInsulation, null, SeverityType.Major, () => EntAlarmStatusImpedance.Value == EBenderAlarmType.Alarm || EntAlarmStatusImpedance.Value == EBenderAlarmType.DeviceError, StrPtr.NewHelp(""));
            ealInsulationResistance.DelaySet = 0;
            ElementAlarm ealInsulationResistance2 = new ElementAlarm(EquipmentSimpleLink, 12, InternalStr.New("Pre-Alarm"), CStrGeneric.GroundInsulation, null, SeverityType.Minor, () => EntAlarmStatusImpedance.Value == EBenderAlarmType.Warning || EntAlarmStatusImpedance.Value == EBenderAlarmType.Prewarning, StrPtr.NewHelp(""));
            ealInsulationResistance2.DelaySet = 0;

            #region Measures Voltage

            StrPtr RnomDesc = CStrGeneric.NominalVoltage;
            new ElementData(EquipmentSimpleLink, 21, CStrGeneric.Voltage, RnomDesc, null, Unit.Volt, _entUn, RecordMode.EnabledByDefault);
            new ElementData(EquipmentSimpleLink, 22, CStrGeneric.State, RnomDesc, null, Unit.NoneString, EntAlarmStatusUn, RecordMode.DisabledByDefault);
            new ElementData(EquipmentSimpleLink, 31, InternalStr.New("Voltage Ul1n"), RnomDesc, null, Unit.Volt, _entUl1n, RecordMode.DisabledByDefault);
            new ElementData(EquipmentSimpleLink, 32, InternalStr.New("Voltage Ul2n"), RnomDesc, null, Unit.Volt, _entUl2n, RecordMode.DisabledByDefault);
            #endregion  

            // The communication-failure alarm uses id 1, apart from the insulation alarms 11 and
            // 12.
            AddGenericAlarmCommunicationFailure(EquipmentSimpleLink, 1);
        } 
        #endregion
        
        public IsoGen(DeviceInfoRs485 deviceInfo, CompasGlobals compasMonitoringGlobals) : base(deviceInfo, compasMonitoringGlobals)
        {
            ModbusDriver = ModbusSerialDriver.CreateOrGetModbusMaster(CompasMonitoringGlobals, CompasMonitoringGlobals.SerialMgr.Logger);
            InitiateRegisteryData();

            // Both start at NoAlarm, so the alarms stay clear until the first refresh decodes a
            // value.
            EntAlarmStatusImpedance = new EntStringEnum<EBenderAlarmType>(EBenderAlarmType.NoAlarm, DicoAlarmsStatus);
            EntAlarmStatusUn = new EntStringEnum<EBenderAlarmType>(EBenderAlarmType.NoAlarm, DicoAlarmsStatus);

            // Without a driver, or in emulation mode, the device is not added to the driver here.
            if (ModbusDriver != null && !PlatformMgr.IsEmulationMode) ModbusDriver.AddModbusDeviceToDriver(this);
        }

        public override void RefreshDataCalledEverySecond()
        {
            RefreshDataStdForSerialModbus();
            // Both statuses are recomputed from the current alarm-info values, after the standard
            // Modbus refresh.
            EntAlarmStatusImpedance.Value = GetAlarmType(_entInsulationResistanceAlarmInfo);
            EntAlarmStatusUn.Value = GetAlarmType(_entUnAlarmInfo);
        }

        public override bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
        {
            // Passes the same fixed 10 for every IsoGen, whereas the Flex12 device computes a free
            // id plus 110.
            SensorsAndActuators sensorsAndActuators = SensorsAndActuators.CreateOrGetFromDeviceInventory(inventoryMgr.CompasGlobalsLink, inventoryMgr.Site, 10, 0);
            LinkWithEquipment(sensorsAndActuators);
            // Tables are built only after the link because their elements hang on
            // EquipmentSimpleLink; the method reports true in all cases.
            CreateTables();
            return true;
        }

        /// <summary>
        /// Nothing is undone on removal, so it always reports success.
        /// </summary>
        public override bool ManageRemoval() { return true; }
    }
}
