/*
 * Drives a solar power system from a SunSpec device. The constructor registers this proxy on the
 * solar system as its ProxyOutbackAxs. LinkWithAxs points the device back at the equipment and
 * sets its description and summary ids. Each slow refresh then forwards to the device while
 * linked, and reports whether it is linked.
 */
#region

using ZalmeMex.EthernetDevices.SunSpec;
using ZalmeMex.Equipments;

#endregion

namespace ZalmeMex.EquipmentProxy {
    public class ProxySolarOutbackAxs : ProxyEquipment {
        #region Fields

        private readonly SolarPowerSystem _solarPowerSyst;
        private OutbackAxs _devOutbackAxs;

        #endregion
        #region Constructors

        public ProxySolarOutbackAxs(SolarPowerSystem solarSyst) : base(solarSyst) {
            _solarPowerSyst = solarSyst;
            _solarPowerSyst.ProxyOutbackAxs = this;
            BindedEqu = solarSyst;
        }

        #endregion

        #region Public Functions

        public void LinkWithAxs(OutbackAxs outbackAxs) {
            _devOutbackAxs = outbackAxs;
            _devOutbackAxs.EquipmentSimpleLink = BindedEqu;
            BindedEqu.AddStandardEquipmentDescriptionReference(1, 2u, "Outback Solar");
            // Each link assigns new summary lists, so ids from an earlier link are replaced rather
            // than merged.
            BindedEqu.DescriptionIdsToDisplayInSummary = new ListOfIds() { 11, 12 };
            BindedEqu.DataIdsToDisplayInSummary = new ListOfIds { 11, 21, 22, 23, 31 };
        }


        public void UnlinkWithAxs() {
            _devOutbackAxs = null;
        }

        public override void RefreshSlow() {
            // Present becomes true only after the device refresh returns. After UnlinkWithAxs, the
            // next call sets it false.
            if (_devOutbackAxs != null) {
                _devOutbackAxs.RefreshSlow();
                _solarPowerSyst.Present = true;
            } else _solarPowerSyst.Present = false;
        }

        #endregion
    }
}
