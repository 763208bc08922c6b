/*
 * Ties an energy meter equipment to an ION Ethernet device. Linking points the device back at the
 * equipment, rebuilds the equipment's tables, adds the ION description reference, and then lets
 * the device build its tables from the equipment. Presence comes only from whether a device is
 * linked.
 */
#region

using ZalmeMex.EthernetDevices;
using ZalmeMex.Equipments;

#endregion

namespace ZalmeMex.EquipmentProxy {
    public class ProxyEnergyMeterSchneiderIon : ProxyEnergyMeterEqu {
        #region Fields

        private EthernetSchneiderIon _ion;

        #endregion

        #region Constructors

        public ProxyEnergyMeterSchneiderIon(EnergyMeterEqu energyMeterEqu) : base(energyMeterEqu) {
        }

        #endregion

        #region Public Functions

        public void LinkWithIon(EthernetSchneiderIon ion) {
            _ion = ion;
            _ion.EquipmentSimpleLink = BindedEqu;
            BindedEqu.InitTableAll();
            BindedEqu.AddStandardEquipmentDescriptionReference(1, 2u, "ION");
            _ion.InitTables(BindedEqu);
        }

        public void UnLinkWithIon() {
            _ion = null;
        }

        public override void RefreshSlow() {
            // Presence follows the link alone, so after UnLinkWithIon the next slow refresh marks
            // the meter absent.
            MyEnergyMeterEqu.Present = (_ion != null);
        }

        #endregion
    }
}
