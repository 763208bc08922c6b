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
