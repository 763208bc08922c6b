/*
 * Drives an inverter system from a SunSpec device. The constructor registers this proxy on the
 * inverter system as its ProxyOutbackAxs. LinkWithAxs points the device back at the equipment and
 * sets its description and summary ids. Each slow refresh then forwards to the device while
 * linked, and reports whether it is linked.
 */
using ZalmeMex.EthernetDevices.SunSpec;
using ZalmeMex.Equipments;

#region

#endregion

namespace ZalmeMex.EquipmentProxy {
    public class ProxyInverterOutbackAxs : ProxyEquipment {
        #region Fields

        private readonly InverterSystem _inverterSyst;
        private OutbackAxs _devOutbackAxs;

        #endregion
        #region Constructors

        public ProxyInverterOutbackAxs(InverterSystem invs) : base(invs) {
            _inverterSyst = invs;
            _inverterSyst.ProxyOutbackAxs = this;
            BindedEqu = invs;
        }

        #endregion

        #region Public Functions

        public void LinkWithAxs(OutbackAxs outbackAxs) {
            _devOutbackAxs = outbackAxs;
            _devOutbackAxs.EquipmentSimpleLink = BindedEqu;
            BindedEqu.AddStandardEquipmentDescriptionReference(1, 2u, "Outback GTI");
            // Each link assigns new summary lists, so ids from an earlier link are replaced rather
            // than merged.
            BindedEqu.DescriptionIdsToDisplayInSummary = new ListOfIds() { 11, 12 };
            BindedEqu.DataIdsToDisplayInSummary = new ListOfIds { 11, 21, 22, 23, 31 };
        }


        public void UnlinkWithAxs() {
            _devOutbackAxs = null;
        }

        public override void RefreshSlow() {
            // Present becomes true only after the device refresh returns. When unlinked, it is set
            // false without touching the device.
            if (_devOutbackAxs != null) {
                _devOutbackAxs.RefreshSlow();
                _inverterSyst.Present = true;
            } else _inverterSyst.Present = false;
        }

        #endregion
    }
}
