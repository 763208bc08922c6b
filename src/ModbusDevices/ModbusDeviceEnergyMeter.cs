using System.Collections.Generic;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Elements;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Modbus;
using ZalmeMex.Monitoring;

namespace ZalmeMex.ModbusDevices
{
    /// <summary>
    /// Base of the RS485 energy meters of this generation (B21, Generic, IEM3150, PM9C): each
    /// meter builds the register entries it reads into these fields, maps its raw mode codes in
    /// _ModeMapping, adds its own controls in AddDeviceSpecificTables and queues its writes with
    /// SendRequestOnNextUpdate. Entries a meter does not read stay null.
    /// </summary>
    public abstract class ModbusDeviceEnergyMeter : ModbusDevice
    {
        /// <summary>
        /// The period of the meter's register entries, read when a meter builds them (the
        /// newer meters' default period, 1 s).
        /// </summary>
        public int RefreshSpeedMs = 1000;

        private ushort _nextModbusRequestRegister;
        private ushort[] _nextModbusRequestData;

        // Meter info
        protected ModbusInputRegisterEntry _MeterModel;
        protected ModbusInputRegisterEntry _MeterManufacturer;
        protected ModbusInputRegisterEntry _MeterSerialNumber;
        protected ModbusInputRegisterEntry _MeterFirmware;

        // Mode
        protected Dictionary<uint, SomeEnum.MeterMode> _ModeMapping;
        protected ModbusInputRegisterEntry _Mode;
        protected ModbusInputRegisterEntry _NumberOfPhases;
        protected ModbusInputRegisterEntry _NumberOfWires;
        protected ModbusInputRegisterEntry _NominalFrequency;
        protected ModbusInputRegisterEntry _CurrentTransformerRatio;
        protected ModbusInputRegisterEntry _VoltageTransformerRatio;

        // Currents
        protected ModbusInputRegisterEntry _I1;
        protected ModbusInputRegisterEntry _I2;
        protected ModbusInputRegisterEntry _I3;
        protected ModbusInputRegisterEntry _In;
        protected ModbusInputRegisterEntry _Iavg;

        // Voltages
        protected ModbusInputRegisterEntry _U12;
        protected ModbusInputRegisterEntry _U23;
        protected ModbusInputRegisterEntry _U31;
        protected ModbusInputRegisterEntry _ULLAvg;
        protected ModbusInputRegisterEntry _U1n;
        protected ModbusInputRegisterEntry _U2n;
        protected ModbusInputRegisterEntry _U3n;
        protected ModbusInputRegisterEntry _ULNAvg;

        // Instantaneous values
        protected ModbusInputRegisterEntry _Frequencyi;
        protected ModbusInputRegisterEntry _PowerFactorToti;
        protected ModbusInputRegisterEntry _Ptoti;
        protected ModbusInputRegisterEntry _Pi1;
        protected ModbusInputRegisterEntry _Pi2;
        protected ModbusInputRegisterEntry _Pi3;
        protected ModbusInputRegisterEntry _Qtoti;
        protected ModbusInputRegisterEntry _Qi1;
        protected ModbusInputRegisterEntry _Qi2;
        protected ModbusInputRegisterEntry _Qi3;
        protected ModbusInputRegisterEntry _Pmax;

        // Counters
        protected ModbusInputRegisterEntry _Ptot;
        protected ModbusInputRegisterEntry _Qtot;
        protected ModbusInputRegisterEntry _PtotPartial;
        protected ModbusInputRegisterEntry _P1Partial;
        protected ModbusInputRegisterEntry _P2Partial;
        protected ModbusInputRegisterEntry _P3Partial;
        protected ModbusInputRegisterEntry _OperatingTime;

        /// <summary>
        /// A meter of the given type at this address of the controller's own bus (driver 0).
        /// </summary>
        protected ModbusDeviceEnergyMeter(byte address, string type, CompasGlobals compasMonitoringGlobals)
            : base(new DeviceInfoRs485(0, address, type, ""), compasMonitoringGlobals)
        {
        }

        /// <summary>
        /// A meter behind a SAM extension node: its subtype names the node ("SAM-" and its node
        /// id, as the newer meters' DriverKey does), which marks the bus as the SAM's.
        /// </summary>
        protected ModbusDeviceEnergyMeter(NodeExtensionSam aConode, byte address, string type, CompasGlobals compasMonitoringGlobals)
            : base(new DeviceInfoRs485(0, address, type, "SAM-" + aConode.MyNodeId), compasMonitoringGlobals)
        {
        }

        /// <summary>
        /// The meter's own controls (its resets), added to its linkable elements.
        /// </summary>
        protected abstract void AddDeviceSpecificTables();

        public override void CreateTables()
        {
            AddDeviceSpecificTables();
        }

        /// <summary>
        /// Sends the queued write once (one register alone, more as a block), then clears it, as
        /// the Flex12 and Umpi devices of this generation do; the read timeout is flagged 10 s past
        /// the refresh period without communication.
        /// </summary>
        public override void RefreshDataCalledEverySecond()
        {
            if (_nextModbusRequestRegister != 0 && _nextModbusRequestData != null && ModbusDriver != null)
            {
                if (_nextModbusRequestData.Length == 1)
                {
                    ModbusDriver.WriteSingleRegister(DeviceAddress, _nextModbusRequestRegister, _nextModbusRequestData[0]);
                }
                else
                {
                    ModbusDriver.WriteMultipleRegisters(DeviceAddress, _nextModbusRequestRegister, _nextModbusRequestData);
                }
                _nextModbusRequestRegister = 0;
                _nextModbusRequestData = null;
            }

            _lastReadTimeOut = DurationSinceLastCommunication > RefreshSpeedMs + 10000;
        }

        /// <summary>
        /// Queues one write (a register and its values) for the next poll; a second request
        /// before it is sent replaces the first.
        /// </summary>
        protected void SendRequestOnNextUpdate(ushort address, ushort[] data)
        {
            _nextModbusRequestRegister = address;
            _nextModbusRequestData = data;
        }
    }
}
