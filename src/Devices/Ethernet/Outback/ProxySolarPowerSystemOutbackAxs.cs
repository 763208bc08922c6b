#region Using directives

using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;

#endregion

namespace ZalmeMex.Devices.Ethernet.Outback
{
    //------------------------------------------SolarPowerSystem------------------------------------------

    public class ProxySolarPowerSystemOutbackAxs : ProxyEquipment //SolarPowerSystem  => Outback Charge Controller
    {
        private readonly SolarPowerSystem _solarPowerSyst;
        private OutbackAxs _devOutbackAxs;

        /// <summary>
        /// Both arguments are used without a null check; a null gateway throws in LinkWithAxs.
        /// </summary>
        private ProxySolarPowerSystemOutbackAxs(SolarPowerSystem solarSyst, OutbackAxs outbackAxs) : base(solarSyst)
        {
            _solarPowerSyst = solarSyst; //ref the proxy eqpmt to type SolarPowerSystem
            // BindedEqu must be set before LinkWithAxs, which hands it to the gateway and
            // registers its description.
            BindedEqu = solarSyst;
            LinkWithAxs(outbackAxs);
        }

        /// <summary>
        /// Only way to build the proxy; the constructor is private, so every instance is linked to
        /// a gateway from the start.
        /// </summary>
        public static ProxySolarPowerSystemOutbackAxs BindWithSolarPowerSystem(SolarPowerSystem solarPowerSystem, OutbackAxs outbackAxs)
        {
            var proxyDef = new ProxySolarPowerSystemOutbackAxs(solarPowerSystem, outbackAxs);

            return proxyDef;
        }

        //C2PSPSD.0008 ProxySolarPowerSystemOutbackAxs : Axs Link
        private void LinkWithAxs(OutbackAxs outbackAxs)
        {
            _devOutbackAxs = outbackAxs;
            // The gateway keeps a reference to this equipment record; unlinking clears only the
            // proxy side, not this link.
            _devOutbackAxs.EquipmentSimpleLink = BindedEqu;                  //CommonSimpleProxy.EquipmentSimpleLink = CommonSimpleProxyItem

            //set eqpmt ref info
            // 1 = PRIVENEX - Field Team
            // 2 = Truck  Stock             
            BindedEqu.AddStandardEquipmentDescriptionReference(1, 2, "Outback Solar");
        }

        //C2PSPSD.0008 ProxySolarPowerSystemOutbackAxs : Axs UnLink
        public void UnlinkWithAxs()
        {
            // The gateway object is not disposed here, only released from this proxy.
            _devOutbackAxs = null;
        }

        //C2PSPSD.008 ProxySolarPowerSystemOutbackAxs : base.ProxyEquipment
        public override void RefreshSlow() //base Method
        {
            // After UnlinkWithAxs the gateway is no longer polled and the solar system is reported
            // absent on every slow refresh.
            if (_devOutbackAxs != null)
            {
                _devOutbackAxs.RefreshSlow(); //call of the OutbackAxs.RefreshSlow Method
                _solarPowerSyst.Present = true; //true to keep the info in memory but, not erase with the test in Proxy
            }
            else
                _solarPowerSyst.Present = false;
        }
    }
}
