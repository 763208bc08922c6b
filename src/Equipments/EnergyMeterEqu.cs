using ZalmeMex.Monitoring;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// An energy meter below the energy system ("/site/1/energy_system/1/energy_meter/1"), bound to
    /// its meter by a ProxyEnergyMeterEqu.
    /// </summary>
    public class EnergyMeterEqu : Equipment
    {
        public EnergyMeterEqu(Equipment parent, uint anID, uint equUid)
            : base(parent, EquStdInfo.InfoEnergyMeter, anID, equUid)
        {
        }

        public static EnergyMeterEqu CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid = 0)
        {
            EnergyMeterEqu meter = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoEnergyMeter, anID, equUid) as EnergyMeterEqu;
            if (meter == null)
                meter = new EnergyMeterEqu(parent, anID, equUid);
            return meter;
        }
    }
}
