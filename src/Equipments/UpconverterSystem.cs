using ZalmeMex.EquipmentProxy;
using ZalmeMex.CanOpen;
using ZalmeMex.Monitoring;
using ZalmeMex.Inventory;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// Regroupe la connaissance base de donnée MceEquipment et base de données compasIAMShared.RemotePowerFeedingSystem
    /// Peut être instancié depuis la classe de Base de données ou manuellement
    /// </summary>
    public partial class UpConverterSystem : Equipment
    {
        public UpConverterSystem(RemotePowerFeedingSystem remotePowerFeedingSystem, uint anID, uint equUid)
            : base(remotePowerFeedingSystem, EquStdInfo.InfoUpConverterSystem, anID, equUid)
        {
            MyParentConverterSystem = remotePowerFeedingSystem;
        }

        /// <summary>
        /// Attention les rectifieurs peuvent être dans des systèmes groupés
        /// Ici on ne mémorise que le système dans lequel sont branchés les rectifieurs groupés en direct
        /// </summary>
        // Cette variable est unique et positionnée dans TD_RemotePowerFeedingSystem pour l'AddLogicalConnexion
        public RemotePowerFeedingSystem MyParentConverterSystem = null;

        /// <summary>
        /// Accès typé au proxy
        /// </summary>
        public ProxyUpConverterSystem ProxyTyped = null;

        /// <summary>
        /// The proxy of an LPS36 shelf (set by ProxyUpConverterSystemLps36); null for the other shelves.
        /// </summary>
        public ProxyUpConverterSystemLps36 ProxyLps36;

        /// <summary>
        /// Reuses the equipment already found in the device inventory for this parent, id and uid.
        /// A new one is built only when none is found.
        /// </summary>
        static public UpConverterSystem CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            UpConverterSystem myEq = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoUpConverterSystem, anID, equUid) as UpConverterSystem;
            if (myEq == null)
            {
                // The "as" cast gives null instead of throwing when parent is not a
                // RemotePowerFeedingSystem, so the new system is then built with a null parent
                // system.
                RemotePowerFeedingSystem MyRectSys = parent as RemotePowerFeedingSystem;
                myEq = new UpConverterSystem(MyRectSys, anID, equUid);
                new ProxyUpConverterSystem(myEq);
            }
            return myEq;
        }

        /// <summary>
        /// Permet de faire des choses spécifiques lorsqu'un équipement a été ajouté ou retiré d'un équipement
        /// </summary>
        public override void ExecuteOnSubEquipmentListChanged()
        {
        }
    }
}
