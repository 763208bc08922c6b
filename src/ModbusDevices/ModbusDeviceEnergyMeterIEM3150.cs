/*
 * Describes an IEM3150 meter to the shared energy-meter base. The constructors pass the model
 * string, and InitiateRegisteryData then fills the inherited fields with register entries and adds
 * a table that turns the raw mode register value into a MeterMode. AddDeviceSpecificTables adds
 * one reset control. Its callback queues a register write and reports the command as still
 * executing.
 */
using System;
using System.Collections.Generic;

using ZalmeMex.Modbus;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Strings;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.ModbusDevices
{
    public class ModbusDeviceEnergyMeterIEM3150 : ModbusDeviceEnergyMeter
    {
        public ModbusDeviceEnergyMeterIEM3150(byte address, CompasGlobals compasMonitoringGlobals) : base(address, "IEM3150", compasMonitoringGlobals) { InitiateRegisteryData(); }
        public ModbusDeviceEnergyMeterIEM3150(NodeExtensionSam aConode, byte address, CompasGlobals compasMonitoringGlobals)
            : base(aConode, address, "IEM3150", compasMonitoringGlobals) { InitiateRegisteryData(); }
        private void InitiateRegisteryData()
        { 
            // Model and manufacturer sit in back-to-back blocks: 49 plus a length of 20 ends at
            // 69, where the manufacturer block starts. The firmware entry reads a single register
            // and formats it with Serial_XdYdZZZ instead of UTF8.
            _MeterModel = new ModbusInputRegisterEntryText(DeviceAddress, 49, 20, 1, RefreshSpeedMs, SomeEnum.Encoding.UTF8);
            _MeterManufacturer = new ModbusInputRegisterEntryText(DeviceAddress, 69, 20, 1, RefreshSpeedMs, SomeEnum.Encoding.UTF8);
            _MeterFirmware = new ModbusInputRegisterEntryText(DeviceAddress, 1636, 1, 3, RefreshSpeedMs, SomeEnum.Encoding.Serial_XdYdZZZ);	
			// The float readings sit at odd addresses two apart, matching their length of 2, and
			// they all share the fourth argument 5. Addresses between them, such as 3005 or 3033,
			// get no entry.
			_I1 = new ModbusInputRegisterEntryFloat(DeviceAddress, 2999, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
			_I2 = new ModbusInputRegisterEntryFloat(DeviceAddress, 3001, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
			_I3 = new ModbusInputRegisterEntryFloat(DeviceAddress, 3003, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
			_Iavg = new ModbusInputRegisterEntryFloat(DeviceAddress, 3009, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
			_U12 = new ModbusInputRegisterEntryFloat(DeviceAddress, 3019, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
			_U23 = new ModbusInputRegisterEntryFloat(DeviceAddress, 3021, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
			_U31 = new ModbusInputRegisterEntryFloat(DeviceAddress, 3023, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
			_ULLAvg = new ModbusInputRegisterEntryFloat(DeviceAddress, 3025, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
			_U1n = new ModbusInputRegisterEntryFloat(DeviceAddress, 3027, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
			_U2n = new ModbusInputRegisterEntryFloat(DeviceAddress, 3029, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
			_U3n = new ModbusInputRegisterEntryFloat(DeviceAddress, 3031, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
			_ULNAvg = new ModbusInputRegisterEntryFloat(DeviceAddress, 3035, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
            _PowerFactorToti = new ModbusInputRegisterEntryFloat(DeviceAddress,3083,2,5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
            _Frequencyi = new ModbusInputRegisterEntryFloat(DeviceAddress, 3109, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatNothing);
            // _Ptoti at 3059 directly follows the per-phase block 3053 to 3057. The power entries
            // use FloatMultipliedBy1000, while the energy entries below use
            // FloatDivideBy1000FromInt.
            _Ptoti = new ModbusInputRegisterEntryFloat(DeviceAddress,3059,2,5,RefreshSpeedMs, SomeDelegatesBytes.FloatMultipliedBy1000);
            _Pi1 = new ModbusInputRegisterEntryFloat(DeviceAddress, 3053, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatMultipliedBy1000);
            _Pi2 = new ModbusInputRegisterEntryFloat(DeviceAddress, 3055, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatMultipliedBy1000);
            _Pi3 = new ModbusInputRegisterEntryFloat(DeviceAddress, 3057, 2, 5, RefreshSpeedMs, SomeDelegatesBytes.FloatMultipliedBy1000);
            // The energy entries have a length of 4, and the per-phase partial counters at 3517,
            // 3521 and 3525 are spaced by that length. Each group has its own fourth argument: 6,
            // 8 or 7.
            _Ptot = new ModbusInputRegisterEntryFloat(DeviceAddress, 3203, 4, 6, RefreshSpeedMs, SomeDelegatesBytes.FloatDivideBy1000FromInt);
            _PtotPartial = new ModbusInputRegisterEntryFloat(DeviceAddress, 3255, 4, 8, RefreshSpeedMs, SomeDelegatesBytes.FloatDivideBy1000FromInt);
            _P1Partial = new ModbusInputRegisterEntryFloat(DeviceAddress, 3517, 4, 7, RefreshSpeedMs, SomeDelegatesBytes.FloatDivideBy1000FromInt);
            _P2Partial = new ModbusInputRegisterEntryFloat(DeviceAddress, 3521, 4, 7, RefreshSpeedMs, SomeDelegatesBytes.FloatDivideBy1000FromInt);
            _P3Partial = new ModbusInputRegisterEntryFloat(DeviceAddress, 3525, 4, 7, RefreshSpeedMs, SomeDelegatesBytes.FloatDivideBy1000FromInt);
            // The keys are raw values of the _Mode register at 2015, and only 0 to 3, 11 and 13
            // are mapped. The collection initializer calls Add, so a repeated key would throw
            // ArgumentException while the meter is being constructed.
            _ModeMapping = new Dictionary<uint, SomeEnum.MeterMode>
			{
				{ 0,SomeEnum.MeterMode.MonophaseLN },
				{ 1,SomeEnum.MeterMode.MonophaseLL },
				{ 2,SomeEnum.MeterMode.MonophaseLLN },
				{ 3,SomeEnum.MeterMode.TriphaseLLL },
				{ 11,SomeEnum.MeterMode.TriphaseLLLN },
				{ 13,SomeEnum.MeterMode.MonophaseLLLN }
			};
			// The configuration registers 2013 to 2016 are each one register long and share the
			// fourth argument 4.
			_Mode = new ModbusInputRegisterEntryUint(DeviceAddress,2015,1,4,RefreshSpeedMs,SomeDelegatesBytes.UintNothing);
			_NumberOfPhases = new ModbusInputRegisterEntryUint(DeviceAddress,2013,1,4,RefreshSpeedMs,SomeDelegatesBytes.UintNothing);
			_NumberOfWires = new ModbusInputRegisterEntryUint(DeviceAddress,2014,1,4, RefreshSpeedMs,SomeDelegatesBytes.UintNothing);
			_NominalFrequency = new ModbusInputRegisterEntryUint(DeviceAddress,2016,1,4,RefreshSpeedMs,SomeDelegatesBytes.UintNothing);
        }

        /// <summary>
        /// Adds control id 10 to the reset group. The control object is not kept in a field;
        /// LinkableElements and the callback are passed to its constructor.
        /// </summary>
        protected override void AddDeviceSpecificTables() // Config
        {
            new ElementControl(LinkableElements, 10, StrPtr.New("Reset Active Energy Partial Counter"), CStr.Emeter.GroupConfigReset, null, ResetActiveEnergyPartialCounter, "Reset active energy partial counter");	
        }
        /// <summary>
        /// The string parameter only matches the callback signature, and the words written never
        /// depend on it. The write is handed to SendRequestOnNextUpdate, so CommandExecuting is
        /// returned without waiting for the meter.
        /// </summary>
        private SomeEnum.SetValueCode ResetActiveEnergyPartialCounter(String value) // Reset Active Energy Partial Counter
        { 
            SendRequestOnNextUpdate(5249, new ushort[] { 2020, 0 });				
            return SomeEnum.SetValueCode.CommandExecuting;
        }
	}
}
