/*
 * Adapts an EthernetSchneiderIon device to an energy meter equipment. The static factory builds
 * the proxy, and its constructor links the device to the base's bound equipment. Linking sets up
 * that equipment's tables and a standard description entry, then lets the device fill its own
 * tables. The slow refresh marks the meter present only while a device is linked, so after
 * UnLinkWithIon the next refresh reports it absent.
 */
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;
using ZalmeMex.CStr;


namespace ZalmeMex.Devices.Ethernet.Schneider
{
    // ---------------------------------------------------------------------------------------------

    public class ProxyEnergyMeterSchneiderIon : ProxyEnergyMeterEqu
    {
        EthernetSchneiderIon _ion;

        ProxyEnergyMeterSchneiderIon(EnergyMeterEqu energyMeterEqu, EthernetSchneiderIon ion)
            : base(energyMeterEqu)
        {
            LinkWithIon(ion);
        }

        public static ProxyEnergyMeterSchneiderIon BindWithEnergyMeter(EnergyMeterEqu energyMeterEqu, EthernetSchneiderIon ion)
        {
            return new ProxyEnergyMeterSchneiderIon(energyMeterEqu, ion);
        }

        void LinkWithIon(EthernetSchneiderIon ion)
        {
            _ion = ion;

            _ion.EquipmentSimpleLink = BindedEqu;

            BindedEqu.InitTableAll();
            BindedEqu.AddStandardEquipmentDescriptionReference(1, 2, "ION");

            _ion.InitTables(BindedEqu);
        }

        public void UnLinkWithIon()
        {
            _ion = null;
        }


        public override void RefreshSlow()
        {
            MyEnergyMeterEqu.Present = (_ion != null);
        }

    }
}
