/*
 * Describes a meter on the RS-485 Modbus bus that reads three line-to-line voltages and the total
 * active power as float input registers. The constructor builds the four register entries.
 * CreateTables registers each entry with the bus and wraps it in an element record. The
 * once-a-second refresh either fakes the power reading in emulation or sends any queued register
 * write and updates the communication timeout flag.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Modbus;
using ZalmeMex.Strings;
using ZalmeMex.Monitoring;
using DeviceInfoRs485 = ZalmeMex.Features.SerialBus.DeviceInfoRs485;

namespace ZalmeMex.ModbusDevices
{
    public class ModbusDeviceFlex12 : ModbusDevice
    {
        /// <summary>
        /// Start register of a write waiting to be sent on the next refresh; 0 together with null
        /// data means nothing is queued.
        /// </summary>
        private ushort _nextModbusRequestRegister;

        /// <summary>
        /// Register values for the queued write; one value selects a single-register write, more
        /// than one selects a multiple-register write.
        /// </summary>
        private ushort[] _nextModbusRequestData;

        /// <summary>
        /// Poll period in milliseconds, handed to each register entry when it is built and also
        /// used in the timeout limit.
        /// </summary>
        public int RefreshSpeedMs;

        protected ModbusInputRegisterEntry U12;
        protected ModbusInputRegisterEntry U23;
        protected ModbusInputRegisterEntry U31;
        protected ModbusInputRegisterEntry Ptoti;

        // ElementsData
        ElementData _edU12;
        ElementData _edU23;
        ElementData _edU31;
        ElementData _edPtoti;

        /// <summary>
        /// The device at the address its info gives; its entries are made at once, at the
        /// period of 10 s that the newer version of this device sets.
        /// </summary>
        public ModbusDeviceFlex12(DeviceInfoRs485 deviceInfo, CompasGlobals compasMonitoringGlobals)
            : base(deviceInfo, compasMonitoringGlobals)
        {
            // Must be set before InitiateRegisteryData, because each entry takes a copy of this
            // int at construction; changing the field later does not change the period of existing
            // entries.
            RefreshSpeedMs = 10000;
            InitiateRegisteryData();
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CreateTables()
        {
            // Each entry is added to bus polling through AddModbusInputRegisterEntry only inside
            // its null check, and the returned value is what the element record reads; a null
            // field yields no element.
            if (U12 != null)
            { 
                _edU12 =
                    new ElementData(LinkableElements, 14, CStr.Emeter.V12, CStr.Emeter.Instantaneous, CStr.DcSyst.Voltage, SomeEnum.Unit.Volt, AddModbusInputRegisterEntry(U12), RecordMode.EnabledByDefault, "Voltage between line 1 and 2");
            }
			if (U23 != null)
			{ 
				_edU23 =
                    new ElementData(LinkableElements, 15, CStr.Emeter.V23, CStr.Emeter.Instantaneous, CStr.DcSyst.Voltage, SomeEnum.Unit.Volt, AddModbusInputRegisterEntry(U23), RecordMode.EnabledByDefault, "Voltage between line 2 and 3");
            }
			if (U31 != null)
			{ 
				_edU31 =
                    new ElementData(LinkableElements, 16, CStr.Emeter.V31, CStr.Emeter.Instantaneous, CStr.DcSyst.Voltage, SomeEnum.Unit.Volt, AddModbusInputRegisterEntry(U31), RecordMode.EnabledByDefault, "Voltage between line 3 and 1");
			}
        	if (Ptoti != null)
            { 
				// Unlike the three voltages, total power is recorded only when turned on.
				_edPtoti =
                    new ElementData(LinkableElements, 31, CStr.Emeter.PiTot, CStr.Emeter.Instantaneous, CStr.Emeter.Power, SomeEnum.Unit.Watt, AddModbusInputRegisterEntry(Ptoti), RecordMode.DisabledByDefault, "Active power on all lines");
            }
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitiateRegisteryData()
        {
            // Start registers 123, 125, 127 and 129 step by 2, matching the 2 passed after each
            // address, so the four values sit back to back.
            U12 = new ModbusInputRegisterEntryFloat(DeviceAddress, 123, 2, 1, RefreshSpeedMs, ZalmeMex.Entry.SomeDelegatesBytes.FloatNothing);
            U23 = new ModbusInputRegisterEntryFloat(DeviceAddress, 125, 2, 1, RefreshSpeedMs, ZalmeMex.Entry.SomeDelegatesBytes.FloatNothing);
            U31 = new ModbusInputRegisterEntryFloat(DeviceAddress, 127, 2, 1, RefreshSpeedMs, ZalmeMex.Entry.SomeDelegatesBytes.FloatNothing);
            // Only the power entry uses a different conversion delegate from the voltages.
            Ptoti = new ModbusInputRegisterEntryFloat(DeviceAddress, 129, 2, 1, RefreshSpeedMs, ZalmeMex.Entry.SomeDelegatesBytes.FloatDivideBy100FromUint);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void RefreshDataCalledEverySecond()
        {
            // In emulation no bus traffic happens: only Ptoti gets a made-up value, and the
            // voltages keep whatever they held.
            if (CompasStaticVars.IsEmulationMode)
            {
                Random rnd = new Random();
                // Next(-50, 50) returns -50 to 49, so U runs from 350 to 449; with U = 400, P =
                // 220 * 400 / 10 = 8800.
                ulong U = (ulong)(400 + rnd.Next(-50, 50));
                ulong I = U;
                ulong P = (220 * I) / 10;

                if (Ptoti != null)
                {
                    // The ulong is handed over as its 8 raw bytes, starting at offset 0.
                    Ptoti.SetRawValue(BitConverter.GetBytes(P), 0);
                }
                return;
            }
            // A queued write is sent once and then cleared, so later calls do not repeat it.
            if (_nextModbusRequestRegister != 0 && _nextModbusRequestData != null)
            {
                if (_nextModbusRequestData.Length == 1)
                {
                    ModbusDriver.WriteSingleRegister(DeviceAddress, _nextModbusRequestRegister,
                        _nextModbusRequestData[0]);
                }
                else
                {
                    ModbusDriver.WriteMultipleRegisters(DeviceAddress, _nextModbusRequestRegister,
                        _nextModbusRequestData);
                }
                _nextModbusRequestRegister = 0;
                _nextModbusRequestData = null;
            }

            // With the 10 s period the device counts as timed out after more than 20000 ms without
            // communication; this line is not reached in emulation.
            _lastReadTimeOut = DurationSinceLastCommunication > RefreshSpeedMs + 10000;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		string GetConnInfo()
        {
            // Returns the device type text from the RS-485 info.
            return InfoRs485.Type;
        }
    }
}
