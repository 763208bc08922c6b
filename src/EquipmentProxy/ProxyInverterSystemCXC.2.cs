using ZalmeMex.Monitoring;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.SnmpDevices;

namespace ZalmeMex.EquipmentProxy
   {
    /// <summary>
    /// Proxy of an inverter system XC equipment.
    /// </summary>
    public class ProxyInverterSystemCXC : ProxyEquipment
    {
        private readonly InverterSystem _inverterSyst;

        /// <summary>
        /// Stays null until LinkWithCXC is called; InitTableData relies on it being set.
        /// </summary>
        private SnmpDeviceCXCForInverterSystem SnmpCXCInv;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ProxyInverterSystemCXC"/> class.
        /// </summary>
        /// <param name="invs">The invs.</param>
        public ProxyInverterSystemCXC(InverterSystem invs)
            : base(invs)
        {
            _inverterSyst = invs;
            // Registers this proxy on the inverter system so it can reach its XC proxy.
            _inverterSyst.ProxyIsCxc = this;
            BindedEqu = invs;
        }

        /// <summary>
        /// Links the with CXC.
        /// </summary>
        /// <param name="snmpCXCInv">The snmp CXC inv.</param>
        public void LinkWithCXC(
            SnmpDeviceCXCForInverterSystem snmpCXCInv
            )
        {
            SnmpCXCInv = snmpCXCInv;
            // The SNMP device must be stored before InitTableAll, because InitTableData reads
            // SnmpCXCInv.
            SnmpCXCInv.EquipmentSimpleLink = BindedEqu;
            //update the data table of the equipment
            BindedEqu.InitTableAll();
        }

        /// <summary>
        /// Initializes the table data.
        /// </summary>
        public override void InitTableData()
        {
            // Passing SnmpCXCInv.NumberOfModule here throws if LinkWithCXC has not been called
            // first.
            new ElementData(BindedEqu, 1, "Number Of Inverter Module", "", "", SomeEnum.Unit.None, SnmpCXCInv.NumberOfModule, false, "");
        }

        /// <summary>
        /// Refreshes the slow.
        /// </summary>
        public override void RefreshSlow()
        {
            // Before linking there is nothing to refresh and Present is left unchanged.
            if (SnmpCXCInv != null)
            {
                SnmpCXCInv.RefreshSlow();
                // The inverter system is marked present on every refresh once linked.
                _inverterSyst.Present = true;
            }
        }
    }
}
