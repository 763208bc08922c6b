/*
 * Presents a three-phase energy meter, reached over Modbus on an Ethernet link, as a site device.
 * The constructor registers the device with the Modbus driver from the base class and builds a
 * register map object, iem3xxx, that holds the measurement entries; the meter properties return
 * that object's entries unchanged. Integration looks up the matching energy-meter equipment, binds
 * a proxy, fills the entry tables and then links both the device and its linkable elements to that
 * equipment. Refreshing is handed to the driver.
 */
#region Using Directives

using ZalmeMex.Abstractions;
using ZalmeMex.Collections;
using ZalmeMex.Modbus.Device;
using ZalmeMex.Entry;
using ZalmeMex.Features.Ethernet;
using ZalmeMex.Features.Ethernet.DevModbus;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Inventory;
using ZalmeMex.Features.ModbusMaster;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;

#endregion

namespace ZalmeMex.Devices.Rs485.Schneider
{
    public class EthSerialModbusDeviceEnergyMeterIem3150:
        EthernetModbusDevice,
        IManageMyIntegration,
        IEnergyMeterThreePhase,
        IEnergyMeterSinglePhase,
        IEnergyMeter,
        ISystem
    {
        /// <summary>
        /// Built once in the constructor; it holds the meter entries that the properties below hand
        /// out.
        /// </summary>
        private ModbusSchneiderIem3Xxx iem3xxx;
        /// <summary>
        /// Filled by InitEquTables during integration and then linked to the same equipment as the
        /// device.
        /// </summary>
        public readonly LinkableElements LinkableElements;

        public override string GetDevReferenceName()
        {
            return "IEM3XXX";
        }

        public EthSerialModbusDeviceEnergyMeterIem3150(DeviceInfoEth deviceInfoEth, EthDevMgr ethDevMgr)
            : base(deviceInfoEth, ethDevMgr)
        {
            LinkableElements = new LinkableElements();
            // Sets the Modbus unit address to 1; ParseSpecificDeviceAddress is not called here, so
            // any address in the device info's extra text is not applied.
            DeviceAddress = 1;
            // The device is registered with the driver before the register map exists, and
            // InitiateRegisteryData then receives this device.
            EthernetModbusDriver.AddModbusDeviceToDriver(this);
            iem3xxx = new ModbusSchneiderIem3Xxx(new Devices.Rs485.EnergyMeter.EntMeterEntries());
            iem3xxx.InitiateRegisteryData(this, false);
        }

        public override string GetSerial()
        {
            // Until the meter has reported its serial number the entry is null and an empty string
            // comes back; the firmware and model getters follow the same rule.
            if (iem3xxx == null || iem3xxx.MeterEntries.MeterSerialNumber == null)
            {
                return "";
            }
            return iem3xxx.MeterEntries.MeterSerialNumber.ValueString;
        }

        public override string GetSoftware()
        {
            if (iem3xxx == null || iem3xxx.MeterEntries.MeterFirmware == null)
            {
                return "";
            }
            return iem3xxx.MeterEntries.MeterFirmware.ValueString;
        }

        public override string GetExtraInfo()
        {
            if (iem3xxx == null || iem3xxx.MeterEntries.MeterModel == null)
            {
                return "";
            }
            return iem3xxx.MeterEntries.MeterModel.ValueString;
        }


        /// <summary>
        /// Nothing is polled on the slow cycle for this meter.
        /// </summary>
        public override void RefreshSlow()
        {

        }

        public override void RefreshData()
        {
            // Asks the driver to refresh instead of reading registers here; EthernetModbusDevice
            // gets that driver by IP address and port.
            EthernetModbusDriver.ForceNecessaryRefresh();
        }

        public override bool TryToIntegrateInSite(DeviceInventory inventoryMgr)
        {
            // Order matters: the proxy is bound and the entry tables are created before the device
            // and its elements are linked to the equipment. Whenever the method completes it
            // returns true.
            EnergyMeterEqu equipment = inventoryMgr.GetEnergyMeterFromDevInfo(DeviceInfoEth);
            ProxyEnergyMeterEqu.BindProxy(equipment, this);
            iem3xxx.MeterEntries.InitEquTables(LinkableElements);
            LinkWithEquipment(equipment);
            LinkableElements.LinkWithEquipment(equipment);
            return true;
        }

        public override bool ManageRemoval()
        {
            // Removal needs no work here and always reports success.
            return true;
        }

        #region IEnergyMeterThreePhase Members

        /// <summary>
        /// Each measurement property returns the matching entry on iem3xxx, so values and their
        /// freshness come from the register map, not from this class.
        /// </summary>
        public IEntryFloatR EntCurrent
        {
            get { return iem3xxx.EntCurrent; }
        }

        public IEntryFloatR EntVoltage
        {
            get { return iem3xxx.EntVoltage; }
        }

        public IEntryFloatR EntPower
        {
            get { return iem3xxx.EntPower; }
        }

        public IEntryFloatR EntNetEnergy
        {
            get { return iem3xxx.EntNetEnergy; }
        }

        public IEntryFloatR EntImportEnergy
        {
            get { return iem3xxx.EntImportEnergy; }
        }

        public IEntryFloatR EntExportEnergy
        {
            get { return iem3xxx.EntExportEnergy; }
        }

        public IEntryFloatR EntReactivePower
        {
            get { return iem3xxx.EntReactivePower; }
        }

        public IEntryFloatR EntApparentPower
        {
            get { return iem3xxx.EntApparentPower; }
        }

        public IEntryFloatR EntFrequency
        {
            get { return iem3xxx.EntFrequency; }
        }

        public IEntryFloatR EntCosPhi
        {
            get { return iem3xxx.EntCosPhi; }
        }

        public IEntryFloatR EntNetApparentEnergy
        {
            get { return iem3xxx.EntNetApparentEnergy; }
        }

        public IEntryFloatR EntImportApparentEnergy
        {
            get { return iem3xxx.EntImportApparentEnergy; }
        }

        public IEntryFloatR EntExportApparentEnergy
        {
            get { return iem3xxx.EntExportApparentEnergy; }
        }

        public IEntryFloatR EntNetReactiveEnergy
        {
            get { return iem3xxx.EntNetReactiveEnergy; }
        }

        public IEntryFloatR EntImportReactiveEnergy
        {
            get { return iem3xxx.EntImportReactiveEnergy; }
        }

        public IEntryFloatR EntExportReactiveEnergy
        {
            get { return iem3xxx.EntExportReactiveEnergy; }
        }

        public IEntryFloatR EntCurrentN
        {
            get { return iem3xxx.EntCurrentN; }
        }

        public IEntryFloatR EntVoltageLL
        {
            get { return iem3xxx.EntVoltageLL; }
        }

        #endregion

        #region IEnergyMeterSinglePhase Members

        /// <summary>
        /// The per-phase views also come straight from iem3xxx.
        /// </summary>
        public AcPhase AcPhaseA
        {
            get { return iem3xxx.AcPhaseA; }
        }

        public AcPhase AcPhaseB
        {
            get { return iem3xxx.AcPhaseB; }
        }

        public AcPhase AcPhaseC
        {
            get { return iem3xxx.AcPhaseC; }
        }

        #endregion
    }
}
