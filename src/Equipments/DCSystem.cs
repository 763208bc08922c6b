using System;
using System.Collections.Generic;
using System.Linq;
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;
using ZalmeMex.SnmpDevices;
using ZalmeMex.Features.CanOpen.OdEntries;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// This class represents the Power System.
    /// It is made of a MCU and rectifier modules.
    /// </summary>
    public partial class DcSystem : Equipment
    {
        public DcSystem(Equipment parent, uint anID, uint equUid)
            : base(parent, EquStdInfo.InfoDCSystem, anID, equUid)
        {
            DicoOfRectifiers = new Dictionary<uint, Rectifier>();
            DicoOfBattery = new Dictionary<uint, BatteryString>();
            DicoOfSensorsAndActuators = new Dictionary<uint, SensorsAndActuators>();
            ListVodDCSystem = new List<VodEntry>();
        }

        public Dictionary<uint, Rectifier> DicoOfRectifiers;
        public Dictionary<uint, BatteryString> DicoOfBattery;
        public List<VodEntry> ListVodDCSystem;

        /// <summary>
        /// The capacity (Ah) of all the battery strings, summed: each string's own, on its
        /// ProxyBatteryStringV1 (Capacity) or its older ProxyBatteryString.
        /// </summary>
        public float GetTotalBatteryCapacity()
        {
            float res = 0;
            foreach (BatteryString batteryString in DicoOfBattery.Values)
            {
                var proxyV1 = batteryString.ProxyBat as ProxyBatteryStringV1;
                if (proxyV1 != null)
                {
                    res += proxyV1.Capacity.Value;
                }
                else if (batteryString.ProxyBs != null)
                {
                    res += batteryString.ProxyBs.Capacity;
                }
            }
            return res;
        }

        /// <summary>
        /// Writes the capacity only when there is exactly one string (string 1), so a total is
        /// never split across several; false otherwise or on any error.
        /// </summary>
        public bool SetTotalBatteryCapacityIfOnlyOne(float capacity)
        {
            try
            {
                if (DicoOfBattery.Count == 1)
                {
                    var batteryString = DicoOfBattery[1];
                    var proxyV1 = batteryString.ProxyBat as ProxyBatteryStringV1;
                    if (proxyV1 != null)
                    {
                        proxyV1.Capacity.Value = capacity;
                    }
                    else
                    {
                        batteryString.ProxyBs.Capacity = (uint)capacity;
                    }
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        private ProxyDcSystemCar _proxyDCSystemCar;
        private ProxyDcSystemCordex _proxyDCSystemCor;
        private ProxyDcSystemCxc _proxyDcSystemCxc;

        /// <summary>
        /// The DPC DC system proxy bound to this system, null when it has none.
        /// </summary>
        public ProxyDcSystemDpc ProxyDcSystemDpc { get { return Proxy as ProxyDcSystemDpc; } }

        #region ProxyDCSystemCar Automatic handling

        public uint TableEventMaxLengthByRectifier;

        /// <summary>
        /// The CAN node ids given to the rectifiers of this system, both inclusive ("first-last",
        /// 1..100); by default the LSS master's range 1-80.
        /// </summary>
        public uint FirstRectNodeId = 1;
        public uint LastRectNodeId = 80;

        /// <summary>
        /// Drops the oldest events of each rectifier beyond TableEventMaxLengthByRectifier.
        /// </summary>
        public void CleanRectifierEvents()
        {
            foreach (Rectifier rect in DicoOfRectifiers.Values)
            {
                lock (rect.TableEvent)
                {
                    if (rect.TableEvent.Count > (int)TableEventMaxLengthByRectifier)
                    {
                        rect.TableEvent.RemoveNFirst(rect.TableEvent.Count - (int)TableEventMaxLengthByRectifier);
                    }
                }
            }
        }

        public ProxyDcSystemCar ProxyDCSystemCar
        {
            get
            { return _proxyDCSystemCar; }
        }

        /// <summary>
        /// Creates the proxy on first need. Later calls keep the same instance, so state gathered
        /// from earlier nodes is kept. The Cordex and CXC checks below follow the same rule.
        /// </summary>
        public void CheckProxyCar()
        {
            if (_proxyDCSystemCar == null) _proxyDCSystemCar = new ProxyDcSystemCar(this);
        }

        #endregion

        #region ProxyDCSystemCor Automatic handling

        public ProxyDcSystemCordex ProxyDCSystemCor
        {
            get
            { return _proxyDCSystemCor; }
        }

        public void CheckProxyCordex()
        {
            if (_proxyDCSystemCor == null) _proxyDCSystemCor = new ProxyDcSystemCordex(this);
        }

        #endregion

        #region ProxyDCSystemCxc Automatic handling

        public ProxyDcSystemCxc ProxyDcSystemCxc
        {
            get
            { return _proxyDcSystemCxc; }
        }

        public void CheckProxyCxc()
        {
            if (_proxyDcSystemCxc == null) _proxyDcSystemCxc = new ProxyDcSystemCxc(this);
        }

        #endregion

        public static DcSystem CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            var dcs = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoDCSystem, anID, equUid) as DcSystem;
            if (dcs == null)
                dcs = new DcSystem(parent, anID, equUid);

            return dcs;
        }

        /// <summary>
        /// Unlike CreateOrGetFromDeviceInventory, this returns null when no matching DCSystem is
        /// found.
        /// </summary>
        public static DcSystem Get(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            var dcs = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoDCSystem, anID, equUid) as DcSystem;
            return dcs;
        }

        /// <summary>
        /// Routes a newly detected device to the proxy that matches its type. The method returns
        /// true only when the device was taken.
        /// </summary>
        public override bool NotifyNewIDevice(IDevice devNew)
        {
            if (devNew is NodeMcu)
            {
                NodeMcu newmcu = (NodeMcu)devNew;

                // The CAR proxy is created even when this MCU is then refused.
                CheckProxyCar();

                // An MCU whose mode is read, neither in codec mode nor assigned as a slave, becomes the master (one
                // loaded from devices.xml is handed here before its mode is read).
                if (newmcu.CanBeAssignedAsMaster()) // will be true if NOT codc and if not new slave device
                {
                    _proxyDCSystemCar.InitWithNodeMcu(newmcu);
                    
                    return true;
                }
                else if (_proxyDCSystemCar.MyNodeMcuMaster != null &&
                         newmcu.MyNodeId == _proxyDCSystemCar.MyNodeMcuMaster.MyNodeId + 1 + _proxyDCSystemCar.MyNodesMcuSlave.Count)
                {
                    // Slaves must arrive in consecutive node ids after the master. With master id
                    // 10 and two slaves already added, only id 13 is accepted. Any other MCU falls
                    // through and returns false.
                    _proxyDCSystemCar.AddMcuSlave(newmcu);
                    return true;
                }
            }

            //Case Cordex
            if (devNew is NodeExtensionAdio10Mcu)
            {
                var ucc = (NodeExtensionAdio10Mcu)devNew;
                CheckProxyCordex();

                uint saId = 0;
                // The Cordex node is stored under the id found in the system definition, not under
                // its own node id.
                CompasMonitoringGlobals.Devices.MySystemDefinition.GetDCConfigWithSaNodeId(ucc.MyNodeId, ref saId);

                _proxyDCSystemCor.AddOrUpdateNodeUcc(saId, ucc);

                return true;
            }

            //Case CXC
            if (devNew is SnmpDeviceCXCForDCSystem)
            {
                var dcsys = (SnmpDeviceCXCForDCSystem)devNew;
                CheckProxyCxc();
                // After this init, the CXC case still reaches the final return false.
                _proxyDcSystemCxc.InitWithCxc(dcsys);
            }

            return false;
        }

        /// <summary>
        /// When a CAR proxy exists, validity follows that proxy. A Cordex proxy alone counts as
        /// valid. A CXC proxy alone does not.
        /// </summary>
        public bool EquipmentIsValid
        {
            get
            {
                if (ProxyDCSystemCar != null) return ProxyDCSystemCar.EquipmentIsValid;
                if (ProxyDCSystemCor != null) return true;
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the three typed dictionaries from the current sub-equipment list.
        /// </summary>
        public override void ExecuteOnSubEquipmentListChanged()
        {
            UpdateDicoOfType(ref DicoOfSensorsAndActuators);
            UpdateDicoOfType(ref DicoOfRectifiers);
            UpdateDicoOfType(ref DicoOfBattery);
        }
    }
}
