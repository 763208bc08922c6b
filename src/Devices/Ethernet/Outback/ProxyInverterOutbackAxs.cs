#region Using directives

using ZalmeMex.EquipmentProxy;
using ZalmeMex.Equipments;

#endregion

namespace ZalmeMex.Devices.Ethernet.Outback
{
    //------------------------------------------InverterSystem------------------------------------------

    public class ProxyInverterOutbackAxs : ProxyEquipment //InverterSystem  => Outback GTI
    {
        private readonly InverterSystem _inverterSyst;
        private OutbackAxs _devOutbackAxs;

        /// <summary>
        /// Both arguments are used without a null check; a null gateway throws in LinkWithAxs.
        /// </summary>
        private ProxyInverterOutbackAxs(InverterSystem invs, OutbackAxs outbackAxs): base(invs)
        {
            _inverterSyst = invs; //ref the proxy eqpmt to type InverterSystem
            // BindedEqu must be set before LinkWithAxs, which hands it to the gateway and
            // registers its description.
            BindedEqu = invs;
            LinkWithAxs(outbackAxs);
        }

        /// <summary>
        /// Only way to build the proxy; the constructor is private, so every instance is linked to
        /// a gateway from the start.
        /// </summary>
        public static ProxyInverterOutbackAxs BindWithInverterSystem(InverterSystem invs, OutbackAxs outbackAxs)
        {
            var proxyDef = new ProxyInverterOutbackAxs(invs, outbackAxs);
            return proxyDef;
        }

        //C2PIOA.0009 ProxyInverterOutbackAxs : Axs Link
        private void LinkWithAxs(OutbackAxs outbackAxs)
        {
            _devOutbackAxs = outbackAxs;
            // The gateway keeps a reference to this equipment record; unlinking clears only the
            // proxy side, not this link.
            _devOutbackAxs.EquipmentSimpleLink = BindedEqu;                  //CommonSimpleProxy.EquipmentSimpleLink = CommonSimpleProxyItem

            //set eqpmt ref info
            // 1 = PRIVENEX - Field Team
            // 2 = Truck  Stock   
            BindedEqu.AddStandardEquipmentDescriptionReference(1, 2, "Outback GTI");
        }

        //C2PIOA.0009 ProxyInverterOutbackAxs : Axs UnLink
        public void UnlinkWithAxs()
        {
            _devOutbackAxs = null;
        }

        //C2PIOA.009 ProxyInverterOutbackAxs : base.ProxyEquipment
        public override void RefreshSlow() //base Method
        {
            // After UnlinkWithAxs the gateway is no longer polled and the inverter is reported
            // absent on every slow refresh.
            if (_devOutbackAxs != null)
            {
                _devOutbackAxs.RefreshSlow(); //call of the OutbackAxs.RefreshSlow Method
                _inverterSyst.Present = true; //true to keep the info in memory but, not erase with the test in Proxy
            }
            else
                _inverterSyst.Present = false;
        }
    }
}
