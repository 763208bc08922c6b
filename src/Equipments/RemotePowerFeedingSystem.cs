using System.Collections.Generic;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.SnmpDevices;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments
{
    public partial class RemotePowerFeedingSystem : Equipment
    {
        public RemotePowerFeedingSystem(EnergySystem energySystem, uint anID, uint equUid)
            : base(energySystem, EquStdInfo.InfoRemotePowerFeedingSystem, anID, equUid)
        {
            _myParentEnergySystem = energySystem;
            DicoRemoteSite = new Dictionary<uint, RemoteSite>();
            DicoUpConverterSystem = new Dictionary<uint, UpConverterSystem>();
        }

        public ProxyRemotePowerFeedingSystem ProxyRfs;

        /// <summary>
        /// The proxy of an LPS feeding system (set by ProxyRemotePowerFeedingSystemLps); null otherwise.
        /// </summary>
        public ProxyRemotePowerFeedingSystemLps ProxyLps;

        private readonly EnergySystem _myParentEnergySystem;

        public Dictionary<uint, RemoteSite> DicoRemoteSite;
        public Dictionary<uint, UpConverterSystem> DicoUpConverterSystem;

        /// <summary>
        /// The typed dictionaries are rebuilt before the proxy refresh. The proxy may be null, and
        /// then only the dictionaries are updated.
        /// </summary>
        public override void ExecuteOnSubEquipmentListChanged()
        {
            UpdateDicoOfType(ref DicoRemoteSite);
            UpdateDicoOfType(ref DicoUpConverterSystem);

            if (ProxyRfs != null)
            {
                ProxyRfs.RefreshRemoteSitesDico();
            }
        }

        /// <summary>
        /// Returns an equipment from the inventory when one of this type matches. Otherwise it
        /// builds a new one.
        /// </summary>
        public static RemotePowerFeedingSystem CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal,Equipment parent, uint anID, uint equUid)
        {
            var rfs = FindEquipmentInDeviceInventory(compasGlobal,parent, EquStdInfo.InfoRemotePowerFeedingSystem, anID, equUid) as RemotePowerFeedingSystem;
            if (rfs == null)
            {
                // pas is null when parent is not an EnergySystem, and the constructor receives
                // that null as is.
                var pas = parent as EnergySystem;
                rfs = new RemotePowerFeedingSystem(pas, anID, equUid);
                new ProxyRemotePowerFeedingSystem(rfs);
            }
            return rfs;
        }

        /// <summary>
        /// Called by the LPS proxy last in each refresh of its remote sites. No version says what
        /// it binds beyond that: the remote sites read their digital inputs from their own alarm
        /// vector (ProxyRemoteSite.DiginAlarm), so there is nothing to refresh here.
        /// </summary>
        public void RefreshDigitalInputsBindingsForLps()
        {
        }

        /// <summary>
        /// Only central nodes are taken, and all other devices return false. ProxyRfs is expected
        /// to be set by the time a central node arrives.
        /// </summary>
        public override bool NotifyNewIDevice(IDevice devNew)
        {
            if (devNew is NodeCentral)
            {
                var node = devNew as NodeCentral;
                return ProxyRfs.LinkWithCentralNode(node);
            }
            return false;
        }
    }
}
