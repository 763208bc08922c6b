using ZalmeMex.EquipmentProxy;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// A site fed or monitored from this one, below its remote power feeding system or its remote
    /// DC system. A new one gets its ProxyRemoteSite at once.
    /// </summary>
    public partial class RemoteSite : Equipment
    {
        /// <summary>
        /// Set by the ProxyRemoteSite constructor.
        /// </summary>
        public ProxyRemoteSite ProxyRS;

        public RemotePowerFeedingSystem MyRemotePowerFeedingSystem;

        /// <summary>
        /// The remote power feeding system of this site, under the name its proxy reads it by.
        /// </summary>
        public RemotePowerFeedingSystem MyUPConverterSystem
        {
            get { return MyRemotePowerFeedingSystem; }
        }

        public RemoteSite(Equipment parent, uint anID, uint equUid)
            : base(parent, EquStdInfo.InfoRemoteSite, anID, equUid)
        {
            MyRemotePowerFeedingSystem = parent as RemotePowerFeedingSystem;
        }

        public static RemoteSite CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            RemoteSite rs = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoRemoteSite, anID, equUid) as RemoteSite;
            if (rs == null)
            {
                rs = new RemoteSite(parent, anID, equUid);
                new ProxyRemoteSite(rs);
            }
            return rs;
        }
    }
}
