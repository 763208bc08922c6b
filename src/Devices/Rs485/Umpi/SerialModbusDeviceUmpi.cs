/*
 * Drives a serial Modbus I/O module identified by the type string UMPI, polling four digital-input
 * registers and five digital-output registers. InitiateRegisteryData builds the register tables
 * and the inverted digital-input entries. EquipmentIsBinded then wraps those entries and five
 * relays as linkable elements. EquipmentIsBinded must run before the first refresh, because the
 * refresh reads relay 0. Each second the refresh queues a write for relay 0, sends any pending
 * write outside emulation, and sets the timeout flag.
 */
using System.Collections.Generic;
using ZalmeMex.CStr;
using ZalmeMex.Devices.CanOpen.Landatra;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Inventory;
using ZalmeMex.EquLinkables.Ixdefen;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Devices.Rs485.Umpi
{
    public class SerialModbusDeviceUmpi : SerialModbusDevice, IManageMyIntegration
    {
        public const string TypeIdentifier = "UMPI";

        /// <summary>
        /// Pending write target; 0 means no write is queued. A one-element data array is sent as a
        /// single-register write, and a longer array as a multiple-register write.
        /// </summary>
        private ushort _nextModbusRequestRegister;
        private ushort[] _nextModbusRequestData;

        /// <summary>
        /// Read only by the timeout test at the end of the refresh.
        /// </summary>
        public int RefreshSpeedMs = 10000;

        /// <summary>
        /// Keyed 1 to 4, matching the input numbers that EquipmentIsBinded looks up.
        /// </summary>
        private readonly Dictionary<uint, EntBoolCfDelegateK> _digitalInputsEntries;
        /// <summary>
        /// Five slots, filled only by EquipmentIsBinded; the refresh indexes slot 0 directly.
        /// </summary>
        public LinkableOutputRelay[] LinkableOutputRelays;

        private ModbusHoldingRegEntUint[] _SL4FDI;
        private ModbusHoldingRegEntUint[] _SL4FDO;

        public static SerialDevice CreateIfMatchDefault(DeviceInfoRs485 info, CompasGlobals compasGlobals)
        {
            return info.Type == TypeIdentifier ? new SerialModbusDeviceUmpi(info, compasGlobals) : null;
        }

        public SerialModbusDeviceUmpi(DeviceInfoRs485 info, CompasGlobals compasMonitoringGlobals)
            : base(info, compasMonitoringGlobals)
        {
            // digital inputs
            _digitalInputsEntries = new Dictionary<uint, EntBoolCfDelegateK>();

            // digital outputs
            LinkableOutputRelays = new LinkableOutputRelay[5];

            _SL4FDI = new ModbusHoldingRegEntUint[4];
            _SL4FDO = new ModbusHoldingRegEntUint[5];

            // driver getter
            ModbusDriver = ModbusSerialDriver.CreateOrGetModbusMaster(CompasMonitoringGlobals, compasMonitoringGlobals.SerialMgr.Logger);

            // register entries
            InitiateRegisteryData();

            // link
            new ElementDescription(LinkableElements, 1, CStrGeneric.ProductName, CStrGeneric.ProductInfo, null, () => InfoRs485.Type, null, "System Model");

            // driver registering
            if (ModbusDriver != null && !PlatformMgr.IsEmulationMode)
            {
                ModbusDriver.AddModbusDeviceToDriver(this);
            }
        }

        private void InitiateRegisteryData()
        {
            // Digital Inputs
            {
                // The table covers 0x4015 to 0x4024. The loop places inputs every 4 registers, at
                // 0x4015, 0x4019, 0x401D and 0x4021, all inside that range.
                var modbusHoldingRegTable = new ModbusHoldingRegTable(this, 0x4015, 16, 1000);
                for (var i = 0; i < 4; i++)
                {
                    const int addr = 0x4015;
                    _SL4FDI[i] = modbusHoldingRegTable.RegisterEntryUint((ushort)(addr + i * 4), 1, SomeDelegatesBytesToUint.UintNothingFromUshort);
                    AddModbusRegisterEntryToPoll(_SL4FDI[i]);

                    // Copy of i for the lambda. A for loop shares one variable, so without the
                    // copy every entry would read the post-loop value 4 and index past the end of
                    // _SL4FDI.
                    var ii = i;
                    // The input state is the inverse of the first raw byte, and it is recomputed
                    // each time the entry is evaluated.
                    var entBool = new EntBoolCfDelegateK(this, "DI" + i, () => { return !SomeFunctions.ByteToBool(_SL4FDI[ii].RawValue[0]); }, null);
                    _digitalInputsEntries.Add((uint)ii + 1, entBool);
                }
            }

            // Digital Outputs
            {
                // Outputs sit every 2 registers, from 0x4800 to 0x4808, inside the 10-register
                // table.
                var modbusHoldingRegTable = new ModbusHoldingRegTable(this, 0x4800, 10, 1000);
                for (var i = 0; i < 5; i++)
                {
                    const int addr = 0x4800;
                    _SL4FDO[i] = modbusHoldingRegTable.RegisterEntryUint((ushort)(addr + i * 2), 1, SomeDelegatesBytesToUint.UintNothingFromUshort);
                    AddModbusRegisterEntryToPoll(_SL4FDO[i]);
                }
            }
        }

        public override void EquipmentIsBinded()
        {
            // DI
            for (uint i = 0; i < 4; ++i)
            {
                // Input i + 1 is labelled D1 to D4 and reads the entry keyed i + 1.
                var linkableDi = new LinkableDigitalInput(i + 1, CStrGeneric.DigitalInput, InternalStr.New(string.Format("D{0}", i + 1)), _digitalInputsEntries[i + 1]);
                // Collection ids step by 5 from 100, giving 100, 105, 110 and 115.
                var collection = linkableDi.InitAndGetCollection(CollectionOfLinkable, 100 + 5 * i, 100 + 5 * i, 100 + 5 * i, 100 + 5 * i, 100 + 5 * i);
                LinkableElements.AddRange(collection);
            }

            // Relay Output self-Link
            for (uint i = 0; i < 5; ++i)
            {
                LinkableOutputRelays[i] = new LinkableOutputRelay(EquipmentSimpleLink, i + 1, CStrGeneric.Relay);

                // Relay ids step by 5 from 200, so relay 5 uses 220.
                var k = 200 + i * 5;
                LinkableElements.AddRange(LinkableOutputRelays[i].InitAndGetCollection(CollectionOfLinkable, k, k, k, k, k));
            }
        }

        public override void RefreshDataCalledEverySecond()
        {
            // emulated relay
            {
                const int i = 0;
                var pulse = LinkableOutputRelays[i].EnabledConditionWithPulse;
                // The written value is inverted: energized writes 0 and de-energized writes 1. The
                // two-word array targets register 0xC000 (0xC000 + 2 × 0), so it takes the
                // multiple-register path.
                var value = LinkableOutputRelays[i].StateIsEnergized ? (byte)0 : (byte)1;
                _nextModbusRequestRegister = (ushort)(0xC000 + 2 * i);
                _nextModbusRequestData = new ushort[] { 0x0000, value };
            }

            // In emulation the request above stays queued but is never sent, and the next call
            // overwrites it.
            if (PlatformMgr.IsEmulationMode) return;

            // Sets requests
            if (_nextModbusRequestRegister != 0 && _nextModbusRequestData != null)
            {
                if (_nextModbusRequestData.Length == 1)
                {
                    ModbusDriver.WriteSingleRegister(DeviceAddress, _nextModbusRequestRegister, _nextModbusRequestData[0]);
                }
                else
                {
                    ModbusDriver.WriteMultipleRegisters(DeviceAddress, _nextModbusRequestRegister, _nextModbusRequestData);
                }

                // Cleared after sending, so each queued request goes out once.
                _nextModbusRequestRegister = 0;
                _nextModbusRequestData = null;
            }

            // Marks a timeout once nothing has been heard for more than RefreshSpeedMs + 10000,
            // which is over 20000 with the default.
            LastReadTimeOut = DurationSinceLastCommunication > RefreshSpeedMs + 10000;
        }

        public override bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
        {
            // Next free id among existing sensors-and-actuators equipment. The equipment number is
            // 110 plus that id, so id 2 gives 112.
            var id = Equipments.Equipment.GetFreeTypedEquipmentIDInCollection<Equipments.SensorsAndActuators>(inventoryMgr.Site.DicoOfSensorsAndActuators);
            var equipment = Equipments.SensorsAndActuators.CreateOrGetFromDeviceInventory(inventoryMgr.CompasGlobalsLink, inventoryMgr.Site, 110 + id, 0);
            ProxySensorsAndActuators.BindWithSensorsAndActuators(equipment).LinkWithNode(this);
            return true;
        }

        public override bool ManageRemoval()
        {
            return true;
        }
    }
}
