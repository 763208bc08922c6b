/*
 * Drives an inverter system from an SNMP device. The constructor registers this proxy on the
 * inverter system as ProxyIsCxc. LinkWithCxc points the device back at the equipment before the
 * tables are rebuilt. The overridden data table then exposes the device's module count.
 */
#region

using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.SnmpDevices;
using ZalmeMex.Features.Strings;

#endregion

namespace ZalmeMex.EquipmentProxy {
    public class ProxyInverterSystemCxc : ProxyEquipment {
        #region Fields

        private readonly InverterSystem _inverterSyst;
        private SnmpDeviceCXCForInverterSystem _snmpCxcInv;

        #endregion
        #region Constructors

        public ProxyInverterSystemCxc(InverterSystem invs) : base(invs) {
            _inverterSyst = invs;
            _inverterSyst.ProxyIsCxc = this;
            BindedEqu = invs;
        }

        #endregion
        #region Public Functions

        public void LinkWithCxc(SnmpDeviceCXCForInverterSystem snmpCxcInv) {
            _snmpCxcInv = snmpCxcInv;
            _snmpCxcInv.EquipmentSimpleLink = BindedEqu;
            BindedEqu.InitTableAll();
        }

        /// <summary>
        /// The module-count element reads _snmpCxcInv.NumberOfModule, so a device must already be
        /// linked. LinkWithCxc assigns the field before calling InitTableAll.
        /// </summary>
        public override void InitTableData() {
            new ElementData(BindedEqu, 1, StrPtr.New("Number Of Inverter Module"), null, null,
                SomeEnum.Unit.NoneNumber, _snmpCxcInv.NumberOfModule, RecordMode.DisabledByDefault, "");
        }

        public override void RefreshSlow() {
            // With no device linked, nothing happens here, so Present keeps whatever value it
            // already had.
            if (_snmpCxcInv != null) {
                _snmpCxcInv.RefreshSlow();
                _inverterSyst.Present = true;
            }
        }

        #endregion
    }
}
