/*
 * Adds no behaviour of its own: the constructor hands the meter to the base proxy, passing null
 * second.
 */
using ZalmeMex.Equipments;


namespace ZalmeMex.EquipmentProxy
{
    public class ProxyEnergyMeterSchneiderPm9C : ProxyEnergyMeterEqu
    {
        public ProxyEnergyMeterSchneiderPm9C(EnergyMeterEqu energyMeterEqu)
            : base(energyMeterEqu, null)
        { }
    }
}
