using System.Collections.Generic;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// The energy system below a site ("/site/1/energy_system/1"): it holds the DC systems, the
    /// converter and inverter systems and the remote power feeding system of the site.
    /// </summary>
    public partial class EnergySystem : Equipment
    {
        public Dictionary<uint, DcSystem> DicoDCSystems;

        /// <summary>
        /// DicoDCSystems under the name the CSV export and the controller helper read it by.
        /// </summary>
        public Dictionary<uint, DcSystem> DicoDcSystems
        {
            get { return DicoDCSystems; }
        }
        public Dictionary<uint, DCSystemConverter> DicoConverterSystems;
        public Dictionary<uint, InverterSystem> DicoInverterSystems;
        public RemotePowerFeedingSystem MyRemotePowerFeedingSystem;

        public EnergySystem(Equipment parent, uint anID, uint equUid)
            : base(parent, EquStdInfo.InfoEnergySystem, anID, equUid)
        {
            DicoDCSystems = new Dictionary<uint, DcSystem>();
            DicoConverterSystems = new Dictionary<uint, DCSystemConverter>();
            DicoInverterSystems = new Dictionary<uint, InverterSystem>();
            DicoOfSensorsAndActuators = new Dictionary<uint, SensorsAndActuators>();
            new ZalmeMex.EquipmentProxy.ProxyEquipment(this);
        }

        public static EnergySystem CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            EnergySystem es = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoEnergySystem, anID, equUid) as EnergySystem;
            if (es == null)
                es = new EnergySystem(parent, anID, equUid);
            return es;
        }

        public override void ExecuteOnSubEquipmentListChanged()
        {
            UpdateDicoOfType(ref DicoDCSystems);
            UpdateDicoOfType(ref DicoConverterSystems);
            UpdateDicoOfType(ref DicoInverterSystems);
            UpdateDicoOfType(ref DicoOfSensorsAndActuators);
        }
    }
}
