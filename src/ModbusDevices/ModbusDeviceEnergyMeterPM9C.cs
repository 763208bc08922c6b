/*
 * Describes a PM9C meter to the shared energy-meter base. The constructors pass the model string,
 * and InitiateRegisteryData fills the inherited fields with one entry per reading, a MeterMode
 * table keyed by the mode register's raw value, and two transformer-ratio entries.
 * AddDeviceSpecificTables adds five reset controls. Each control's callback queues a one-word
 * write to register 200 and returns CommandExecuting straight away.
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
    public class ModbusDeviceEnergyMeterPM9C : ModbusDeviceEnergyMeter
    {
        public ModbusDeviceEnergyMeterPM9C(byte address, CompasGlobals compasMonitoringGlobals) : base(address, "PM9C", compasMonitoringGlobals) { InitiateRegisteryData(); }
        public ModbusDeviceEnergyMeterPM9C(NodeExtensionSam aConode, byte address, CompasGlobals compasMonitoringGlobals)
            : base(aConode, address, "PM9C", compasMonitoringGlobals) { InitiateRegisteryData(); }
        private void InitiateRegisteryData()
        {
			// This table differs from the IEM3150 one: here raw 0 means TriphaseLLLN and raw 3
			// means MonophaseLN. Raw values above 3 have no entry. A repeated key would throw
			// ArgumentException while the meter is being constructed.
			_ModeMapping = new Dictionary<uint, SomeEnum.MeterMode>
			{
				{ 3,SomeEnum.MeterMode.MonophaseLN },
				{ 1,SomeEnum.MeterMode.TriphaseLLL },
				{ 0,SomeEnum.MeterMode.TriphaseLLLN },
				{ 2,SomeEnum.MeterMode.TriphaseLLL2i }
			};
			_Mode = new ModbusInputRegisterEntryUint(DeviceAddress,102,1,3,RefreshSpeedMs,SomeDelegatesBytes.UintNothing);
			// The measurements fill a block from 1000 upward at two registers each, but they are
			// assigned by quantity rather than by address. Currents and voltages take 1000 to
			// 1018, frequency 1020, _Ptoti and _Qtoti 1022 and 1024, and power factor 1028. _Pmax,
			// _OperatingTime and the totals take 1034 to 1042, and the per-phase powers take 1044
			// to 1054. Addresses 1026, 1030 and 1032 get no entry.
			_I1 = new ModbusInputRegisterEntryFloat(DeviceAddress,1000,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy1000FromUint);
			_I2 = new ModbusInputRegisterEntryFloat(DeviceAddress,1002,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy1000FromUint);
			_I3 = new ModbusInputRegisterEntryFloat(DeviceAddress,1004,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy1000FromUint);
			_In = new ModbusInputRegisterEntryFloat(DeviceAddress,1006,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy1000FromUint);
			_U12 = new ModbusInputRegisterEntryFloat(DeviceAddress,1008,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy1000FromUint);
			_U23 = new ModbusInputRegisterEntryFloat(DeviceAddress,1010,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy1000FromUint);
			_U31 = new ModbusInputRegisterEntryFloat(DeviceAddress,1012,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy1000FromUint);
			_U1n = new ModbusInputRegisterEntryFloat(DeviceAddress,1014,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy1000FromUint);
			_U2n = new ModbusInputRegisterEntryFloat(DeviceAddress,1016,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy1000FromUint);
			_U3n = new ModbusInputRegisterEntryFloat(DeviceAddress,1018,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy1000FromUint);
			_Frequencyi = new ModbusInputRegisterEntryFloat(DeviceAddress,1020,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy100FromUint);
			// Power factor and the active and reactive power entries are given FromInt converters.
			// Currents, voltages, frequency, _Pmax and _OperatingTime get FromUint ones.
			_PowerFactorToti = new ModbusInputRegisterEntryFloat(DeviceAddress,1028,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy100FromInt);
			_Ptoti = new ModbusInputRegisterEntryFloat(DeviceAddress,1022,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy100FromInt);
			_Pi1 = new ModbusInputRegisterEntryFloat(DeviceAddress,1044,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy100FromInt);
			_Pi2 = new ModbusInputRegisterEntryFloat(DeviceAddress,1046,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy100FromInt);
			_Pi3 = new ModbusInputRegisterEntryFloat(DeviceAddress,1048,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy100FromInt);
			_Qtoti = new ModbusInputRegisterEntryFloat(DeviceAddress,1024,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy100FromInt);
			_Qi1 = new ModbusInputRegisterEntryFloat(DeviceAddress,1050,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy100FromInt);
			_Qi2 = new ModbusInputRegisterEntryFloat(DeviceAddress,1052,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy100FromInt);
			_Qi3 = new ModbusInputRegisterEntryFloat(DeviceAddress,1054,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy100FromInt);
			// These three totals use FloatNothing, unlike the float readings above, which each
			// take a scaling delegate.
			_Ptot = new ModbusInputRegisterEntryFloat(DeviceAddress,1038,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatNothing);
			_Qtot = new ModbusInputRegisterEntryFloat(DeviceAddress,1040,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatNothing);
			_PtotPartial = new ModbusInputRegisterEntryFloat(DeviceAddress,1042,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatNothing);
			_Pmax = new ModbusInputRegisterEntryFloat(DeviceAddress,1034,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy100FromUint);
			_OperatingTime = new ModbusInputRegisterEntryFloat(DeviceAddress,1036,2,1, RefreshSpeedMs,SomeDelegatesBytes.FloatDivideBy100FromUint);
			// The ratio entries are one register long with the fourth argument 2. "F0" is the
			// standard numeric format with no decimal places, so a current ratio of 150 is shown
			// as 150. The voltage ratio keeps its default format.
			_CurrentTransformerRatio = new ModbusInputRegisterEntryFloat(DeviceAddress, 100,1,2,RefreshSpeedMs, SomeDelegatesBytes.FloatNothingFromUint) { FormatString = "F0"};
			_VoltageTransformerRatio = new ModbusInputRegisterEntryFloat(DeviceAddress, 101,1,2,RefreshSpeedMs, SomeDelegatesBytes.FloatDivideBy10FromUint);
        }

        /// <summary>
        /// Adds controls 10 to 14 to the reset group, and each id is distinct within this class.
        /// None of the controls is kept in a field; each one receives LinkableElements and its
        /// callback.
        /// </summary>
        protected override void AddDeviceSpecificTables() // Config
        {
            new ElementControl(LinkableElements, 10, StrPtr.New("Reset Active Energy Partial Counter"), CStr.Emeter.GroupConfigReset, null, ResetActiveEnergyPartialCounter, "Reset active energy partial counter");
            new ElementControl(LinkableElements, 11, StrPtr.New("Reset Reactive Energy Total Counter"), CStr.Emeter.GroupConfigReset, null, ResetReactiveEnergyTotalCounter, "Reset reactive energy total counter");
            new ElementControl(LinkableElements, 12, StrPtr.New("Reset Operating Time Counter"), CStr.Emeter.GroupConfigReset, null, ResetOperatingTimeCounter, "Reset operating time counter");
            new ElementControl(LinkableElements, 13, StrPtr.New("Reset Maximum Power Demand"), CStr.Emeter.GroupConfigReset, null, ResetMaximumPowerDemand, "Reset maximum power demand");
            new ElementControl(LinkableElements, 14, StrPtr.New("Reset All"), CStr.Emeter.GroupConfigReset, null, ResetAll, "Reset active energy partial counter, reactive energy total counter, operating time counter, maximum power demand");
        }
        /// <summary>
        /// Each reset queues one word to register 200 and differs from the others only in the
        /// value: 1, 2, 8, 16 or 4096, each a distinct power of two. The string parameter only
        /// matches the callback signature. CommandExecuting is returned once the request is queued,
        /// before the meter answers.
        /// </summary>
        private SomeEnum.SetValueCode ResetActiveEnergyPartialCounter(String value) // Reset Active Energy Partial Counter
        { 
            SendRequestOnNextUpdate(200, new ushort[] { 1 });				
            return SomeEnum.SetValueCode.CommandExecuting;
        }
        private SomeEnum.SetValueCode ResetReactiveEnergyTotalCounter(String value) // Reset Reactive Energy Total Counter
        { 
            SendRequestOnNextUpdate(200, new ushort[] { 2 });			
            return SomeEnum.SetValueCode.CommandExecuting;
        }
        private SomeEnum.SetValueCode ResetOperatingTimeCounter(String value) // Reset Operating Time Counter
        { 
            SendRequestOnNextUpdate(200, new ushort[] { 8 });					
            return SomeEnum.SetValueCode.CommandExecuting;
        }
        private SomeEnum.SetValueCode ResetMaximumPowerDemand(String value) // Reset Maximum Power Demand
        { 
            SendRequestOnNextUpdate(200, new ushort[] { 16 });		
            return SomeEnum.SetValueCode.CommandExecuting;
        }
        /// <summary>
        /// Sends its own value, 4096, as one write rather than queuing the four single resets one
        /// after another.
        /// </summary>
        private SomeEnum.SetValueCode ResetAll(String value) // Reset All
        { 
            SendRequestOnNextUpdate(200, new ushort[] { 4096 });								
            return SomeEnum.SetValueCode.CommandExecuting;
        }
    }
}
