/*
 * Drives a digital I/O module on the RS-485 Modbus bus with four digital inputs and five output
 * relays. At construction it creates polled register entries for the inputs and relays and wraps
 * each input in a boolean delegate keyed 1 to 4. EquipmentIsBinded then builds the linkable input
 * and relay objects from these. Each second the refresh writes the state of relay 1 to the module
 * and updates the communication timeout flag, so it needs EquipmentIsBinded to have filled the
 * relay array first.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Strings;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Modbus;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.EquLinkables;
using ZalmeMex.Monitoring;
using DeviceInfoRs485 = ZalmeMex.Features.SerialBus.DeviceInfoRs485;

namespace ZalmeMex.ModbusDevices
{
    public class ModbusDeviceUmpi : ModbusDevice
    {
        private ushort _nextModbusRequestRegister;

        private ushort[] _nextModbusRequestData;

        public int RefreshSpeedMs;

        /// <summary>
        /// Boolean reader per digital input, keyed by input number 1 to 4 rather than by array
        /// index.
        /// </summary>
        private readonly Dictionary<uint, EntBoolDelegate> _digitalInputsEntries = new Dictionary<uint, EntBoolDelegate>();
        public LinkableOutputRelay[] LinkableOutputRelays = new LinkableOutputRelay[5];

        /// <summary>
        /// Polled registers for the 4 inputs and the 5 relays; both use a fixed 1000 ms period, not
        /// RefreshSpeedMs.
        /// </summary>
        private ModbusInputRegisterEntryUint[] _SL4FDI = new ModbusInputRegisterEntryUint[4];
        private ModbusInputRegisterEntryUint[] _SL4FDO = new ModbusInputRegisterEntryUint[5];

        /// <summary>
        /// The module at the address its info gives; its input and relay entries are made at
        /// once, at the period of 10 s that the newer version of this device sets.
        /// </summary>
        public ModbusDeviceUmpi(DeviceInfoRs485 deviceInfo, CompasGlobals compasMonitoringGlobals)
            : base(deviceInfo, compasMonitoringGlobals)
        {
            RefreshSpeedMs = 10000;
            InitiateRegisteryData();
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitiateRegisteryData()
        {
            for(int i = 0; i < 4; i++)
            {
                // The loop variable of a for loop is shared across iterations, so the lambda
                // captures this copy; capturing i would read 4 after the loop and index past the
                // end of _SL4FDI.
                int index = i;
                // Inputs start at 16405 and step by 4: 16405, 16409, 16413, 16417.
                _SL4FDI[i] = new ModbusInputRegisterEntryUint(DeviceAddress, (ushort)(16405 + i * 4), 1, 2, 1000, ZalmeMex.Entry.SomeDelegatesBytes.UintNothing);
                AddModbusInputRegisterEntry(_SL4FDI[i]);
                // The input reads true when the first raw byte converts to false, so its logic is
                // inverted relative to the register.
                EntBoolDelegate entBool = new EntBoolDelegate(this, "DI" + i, new EntBoolDelegate.ReadBooleanDelegate(() => { return ( !SomeFunctions.ByteToBool(_SL4FDI[index].RawValue[0]) ); } ), null );
                _digitalInputsEntries.Add((uint)(i+1), entBool);
            }
            for (int i = 0; i < 5; i++)
            {
                // Relay registers start at 18432 and step by 2, ending at 18440 for the fifth.
                _SL4FDO[i] = new ModbusInputRegisterEntryUint(DeviceAddress, (ushort)(18432 + i * 2), 1, 1, 1000, ZalmeMex.Entry.SomeDelegatesBytes.UintNothing);
                AddModbusInputRegisterEntry(_SL4FDO[i]);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void EquipmentIsBinded()
        {
            for (uint i = 0; i < 4u; i++)
            {
                // Input i + 1 is looked up because the dictionary keys start at 1.
                LinkableDigitalInput ledi = new LinkableDigitalInput(i + 1u, CStr.Sensact.DigitalInputs, _digitalInputsEntries[i+1]);

                // The same number, 100 + 5 * i, is passed five times, giving 100, 105, 110 and 115
                // for inputs 1 to 4.
                IEnumerable<ILinkableToEquipment> li3 = ledi.InitAndGetCollection(this.CollectionOfLinkable, 100 + (5 * i), (100 + (5 * i)), (100 + (5 * i)), (100 + (5 * i)), (100 + (5 * i)));
                LinkableElements.AddRange(li3);
            }

            for (uint j = 0; j < 5u; j=j+1u)
            {
                LinkableOutputRelays[j] = new LinkableOutputRelay(EquipmentSimpleLink, j+1, CStr.Sensact.Relays);
                // Relays take 200, 205, 210, 215 and 220 for j = 0 to 4, passed five times each in
                // the same way as the inputs.
                uint i = (200u + (j * 5u));
                LinkableElements.AddRange(LinkableOutputRelays[j].InitAndGetCollection(this.CollectionOfLinkable, i, i, i, i, i));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void RefreshDataCalledEverySecond()
        {
            // Only relay 1 is handled here, so only LinkableOutputRelays[0] is read.
            int channel = 1;
            
            bool EnabledConditionWithPulse = LinkableOutputRelays[channel - 1].EnabledConditionWithPulse;
            // Inverted on the wire: an energized relay sends 0, otherwise 1.
            byte relayState = LinkableOutputRelays[channel - 1].StateIsEnergized ? (byte)0 : (byte)1;

            // For channel 1 this is 0xC000 + 0 = 0xC000; the data holds two values, so the
            // multiple-register write below is the path taken.
            _nextModbusRequestRegister = (ushort)(0xC000 + (2 * (channel-1)));
            _nextModbusRequestData = new ushort[] { 0, relayState };

            // The write is queued before the emulation check, so in emulation it stays queued
            // unsent and the next call replaces it.
            if(CompasStaticVars.IsEmulationMode)
            {
                return;
            }

            // Because a write was just queued, each non-emulated call sends the relay state every
            // second, whether or not it changed, then clears the queue.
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

            // At the 10 s period this flags a timeout after more than 20000 ms without
            // communication.
            _lastReadTimeOut = DurationSinceLastCommunication > RefreshSpeedMs+10000;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		string GetConnInfo()
        {
            // Returns the device type text from the RS-485 info.
            return InfoRs485.Type;
        }
    }
}
