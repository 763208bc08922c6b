using System.Collections.Generic;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Monitoring;
using ZalmeMex.SnmpDevices;

namespace ZalmeMex.Equipments
{
    /// <summary>
    /// An inverter system below the energy system, one by phase; its inverters hang below it.
    /// It is driven by a T2S node (CANopen) or by a CXC seen through SNMP.
    /// </summary>
    public partial class InverterSystem : Equipment
    {
        public Dictionary<uint, Inverter> DicoInverter;

        /// <summary>
        /// Set by the ProxyInverterSystemT2S constructor.
        /// </summary>
        public ProxyInverterSystemT2S ProxyIsT2S;

        /// <summary>
        /// Set by the ProxyInverterSystemCxc constructor.
        /// </summary>
        public ProxyInverterSystemCxc ProxyIsCxc;

        public InverterSystem(Equipment parent, uint anID, uint equUid)
            : base(parent, EquStdInfo.InfoInverterSystem, anID, equUid)
        {
            DicoInverter = new Dictionary<uint, Inverter>();
        }

        public static InverterSystem CreateOrGetFromDeviceInventory(CompasGlobals compasGlobal, Equipment parent, uint anID, uint equUid)
        {
            InverterSystem invs = FindEquipmentInDeviceInventory(compasGlobal, parent, EquStdInfo.InfoInverterSystem, anID, equUid) as InverterSystem;
            if (invs == null)
                invs = new InverterSystem(parent, anID, equUid);
            return invs;
        }

        /// <summary>
        /// A T2S node or a CXC inverter system gets a proxy of its kind linked to it; any other
        /// device is refused.
        /// </summary>
        public override bool NotifyNewIDevice(IDevice devNew)
        {
            NodeT2S nodeT2S = devNew as NodeT2S;
            if (nodeT2S != null)
            {
                new ProxyInverterSystemT2S(this).LinkWithT2SNode(nodeT2S);
                return true;
            }

            SnmpDeviceCXCForInverterSystem cxc = devNew as SnmpDeviceCXCForInverterSystem;
            if (cxc != null)
            {
                new ProxyInverterSystemCxc(this).LinkWithCxc(cxc);
                return true;
            }
            return false;
        }

        public override void ExecuteOnSubEquipmentListChanged()
        {
            UpdateDicoOfType(ref DicoInverter);
        }
    }
}
