using ZalmeMex.EquipmentProxy;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// One inverter module of an inverter system; its proxy (e.g. ProxyInverterT2S) is made by the
    /// proxy of the inverter system that found the module.
    /// </summary>
    public partial class Inverter : Equipment
    {
        public InverterSystem MyInverterSystem;

        ProxyInverterT2S _proxyInverterT2S;

        /// <summary>
        /// The proxy of a T2S inverter module; made by CheckProxyInverterT2S.
        /// </summary>
        public ProxyInverterT2S ProxyInverterT2s
        {
            get { return _proxyInverterT2S; }
        }

        /// <summary>
        /// Creates the T2S proxy on first need; later calls keep the same instance (as
        /// DcSystem.CheckProxyCar).
        /// </summary>
        public void CheckProxyInverterT2S()
        {
            if (_proxyInverterT2S == null) _proxyInverterT2S = new ProxyInverterT2S(this);
        }

        public Inverter(Equipment parent, uint anID, uint equUid)
            : base(parent, EquStdInfo.InfoInverter, anID, equUid)
        {
            MyInverterSystem = parent as InverterSystem;
        }

        public static Inverter CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            Inverter inv = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoInverter, anID, equUid) as Inverter;
            if (inv == null)
                inv = new Inverter(parent, anID, equUid);
            return inv;
        }
    }
}
