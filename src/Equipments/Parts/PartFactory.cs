using System;
using ZalmeMex.Equipments;
using ZalmeMex.Inventory;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments.Parts {
    public class PartFactory {

        /// <summary>
        /// These globals are used only by CreatePart. The AddNew*ToEquipment methods take theirs
        /// from the equipment.
        /// </summary>
        private CompasGlobals m_Globals;
        private PartsCollectionGlobal m_PartInventory;
        public PartsCollectionGlobal PartInventory { get { return m_PartInventory; } private set { m_PartInventory = value; } }

        public PartFactory(CompasGlobals globals, PartsCollectionGlobal partInventory) {
            
            this.PartInventory = partInventory;
            m_Globals = globals;
        }
        public void AddNewShuntToEquipment(Equipment equipment, uint index) {
            var st = new PartShunt(equipment.CompasMonitoringGlobals, index);
            this.PartInventory.AddNewPartToInventory(st, equipment);

        }
        public void AddNewLvdToEquipment(Equipment equipment, uint index) {
            var lv = new PartLvd(equipment.CompasMonitoringGlobals, index);
            this.PartInventory.AddNewPartToInventory(lv, equipment);
        }
        public void AddNewBusToEquipment(Equipment equipment, uint index) {
            var bs = new PartBus(equipment.CompasMonitoringGlobals, index);
            this.PartInventory.AddNewPartToInventory(bs, equipment);
        }
        public void AddNewBatteryToEquipment(Equipment equipment, uint index) {
            var ba = new PartBattery(equipment.CompasMonitoringGlobals, index);
            this.PartInventory.AddNewPartToInventory(ba,  equipment);
        }
        public void AddNewTemperatureSensorToEquipment(Equipment equipment, uint index) {
            var tem = new PartTemperatureSensor(equipment.CompasMonitoringGlobals, index);
            this.PartInventory.AddNewPartToInventory(tem,  equipment);
        }
        /// <summary>
        /// Still used by sympac2000Interface, we need to link part (already
        /// created in sqlite) with the proper equipment (will be corrected later)
        /// </summary>
        public void AddNewPartToEquipment(Equipment equipment, Part part) {
            // Linked to fake uniqueId to manage it
            this.PartInventory.AddNewPartToInventory(part,  equipment);
        }


        /// <summary>
        /// called by equipmentManager when creating equipment from scratch or from backup, index 0 means part indexer is choosing own index
        /// </summary>
        public void AddNewPartToEquipment(Equipment equipment, PartInformation partInfo ) {
            // Index 0 lets the part inventory choose the index.
            AddNewPartToEquipment(equipment, partInfo, 0);
        }

        /// <summary>
        /// factory create dynamically all parts, including fake ones since synchro has been added with the DeviceInfo, either get them from local table or fake table
        /// </summary>
        /// <param name="equipment"></param>
        /// <param name="partInfo"></param>
        /// <param name="index"></param>
        public void AddNewPartToEquipment(Equipment equipment, PartInformation partInfo, uint index) {
            // The tag is compared against enum names. A tag that matches none of them adds nothing
            // and raises no error.
            var partType = partInfo.TagName;
            // The "start" tag creates a shunt part.
            if (partType == PartTypeEnum.start.ToString())
                AddNewShuntToEquipment(equipment, index);
            if (partType == PartTypeEnum.lvd.ToString())
                AddNewLvdToEquipment(equipment, index);
            if (partType == PartTypeEnum.bus.ToString())
                AddNewBusToEquipment(equipment, index);
            if (partType == PartTypeEnum.battery.ToString())
                AddNewBatteryToEquipment(equipment, index);
            if (partType == PartTypeEnum.temperatureSensor.ToString())
                AddNewTemperatureSensorToEquipment(equipment, index);
        }


        public Part AddNewPart(DeviceInfoPart deviceInfo) {
            var part = CreatePart(deviceInfo);
            // Linked to fake equipment id = 0
            this.PartInventory.AddNewPartToInventory(part);
            return part;
        }

        private Part CreatePart(DeviceInfoPart deviceInfo) {
            if (deviceInfo.Tag == PartTypeEnum.start.ToString())
                return new PartShunt(m_Globals, deviceInfo);
            if (deviceInfo.Tag == PartTypeEnum.lvd.ToString())
                return new PartLvd(m_Globals, deviceInfo);
            if (deviceInfo.Tag == PartTypeEnum.bus.ToString())
                return new PartBus(m_Globals, deviceInfo);
            if (deviceInfo.Tag == PartTypeEnum.battery.ToString())
                return new PartBattery(m_Globals, deviceInfo);
            if (deviceInfo.Tag == PartTypeEnum.temperatureSensor.ToString())
                return new PartTemperatureSensor(m_Globals, deviceInfo);
            // An unknown tag throws here, unlike AddNewPartToEquipment, which skips it silently.
            throw new ApplicationException("Error in part definition - PartFactory.CreatePart");
        }


    }
}
