/*
 * Attaches a CANopen extension node to a sensors-and-actuators board in the site inventory. The
 * board comes from an existing equipment, or one is created under a numeric custom id. The node is
 * then linked through a ProxySensorsAndActuators. The constructor marks the node as an extension,
 * and removal needs no work here.
 */
namespace ZalmeMex.Features.CanOpen
{
    using ZalmeMex.Features.CanBus;
    using ZalmeMex.Features.Diagnostic;
    using ZalmeMex.Features.FT232H;
    using ZalmeMex.Features.Inventory;
    using ZalmeMex.Features.Log;
    using Definition.CanOpenDefinition;
    using CanOpenSharp;
    using CanOpenSharp.NMT_Services;
    using CanOpenSharp.ObjectDictionary;
    using EquipmentProxy;
    using Equipments;
    using EquipmentBase;

    public abstract class NodeExtension : CanOpenNode, IManageMyIntegration
    {
        public bool WithGenericConfigPlcAndControl;

        protected NodeExtension(CanOpenMgr newCanOpenMgr, DeviceInfoCanNode devInfo)
            : base(newCanOpenMgr, devInfo)
        {
            // Every extension starts with this flag on; nothing in this class reads it.
            WithGenericConfigPlcAndControl = true;
            MyCanOpenNodeType = CanOpenNodeType.Extensions;
        }

        /// <summary>
        /// Returns true once a proxy is linked to this node, and false when the matched equipment
        /// is not a SensorsAndActuators or no proxy could be bound.
        /// </summary>
        public override bool TryToIntegrateInSite(InventoryMgr inventoryMgr)
        {
            Equipment equipment = null;

            if (InfoCo.EquPath != null)
            {
                equipment = inventoryMgr.GetNewOrExistingEquipmentByPath(InfoCo.EquPath);
            }
            else
            {
                // Without an equipment path, the system definition chooses the equipment from the
                // multi node id.
                equipment = inventoryMgr.CompasGlobalsLink.InventoryMgr.MySystemDefinition.GetEquipmentToLinkWith(this.MyNodeIdMulti);
            }

            SensorsAndActuators sa;
            ProxySensorsAndActuators newBoard;
            if (equipment != null)
            {
                sa = equipment as SensorsAndActuators;
                if (sa != null)
                {
                    newBoard = ProxySensorsAndActuators.BindWithSensorsAndActuators(sa);

                    newBoard.LinkWithCanOpenNodeExtension(this);
                    return true;
                }
            }
            else
            {
                uint customId = 0;
                if (CanOpenMgr != null && CanOpenMgr.InitDone)
                {
                    // An LSS-assigned node reuses its stored additional information; otherwise,
                    // for example, node id 112 gives custom id 2.
                    customId = (uint)(InfoCo.Assignment == DeviceInfoCanNode.EAssignment.LSS ? (int)InfoCo.LssInfo.AdditionalInformation : this.MyNodeId - 110);
                }
                if (customId == 0)
                {
                    // On prend une valeur disponible
                    customId = 49;
                    // The increment comes before the check, so keys 50, 51 and so on are tried in
                    // turn; the search stops at 81.
                    while (customId <= 80)
                    {
                        customId++;
                        if (!inventoryMgr.Site.DicoOfSensorsAndActuators.ContainsKey(customId))
                        {
                            break;
                        }
                    }
                    // The chosen id is written back so the node gets the same board next time, and
                    // in default creation mode the LSS master's record of this node also gets it.
                    if (InfoCo.LssInfo != null)
                    {
                        InfoCo.LssInfo.AdditionalInformation = customId;
                        if (CanOpenMgr != null && CanOpenMgr.CompasGlobals.CoreOptions.CreationMode == Monitoring.CoreFeaturesOptions.ECreationMode.Default)
                        {
                            CanOpenMgr.LssMaster.DicoLssDevices[MyNodeId].CustomId = customId;
                        }
                    }
                }

                sa = SensorsAndActuators.CreateOrGetFromDeviceInventory(inventoryMgr.CompasGlobalsLink, inventoryMgr.Site, customId, 0u);
                newBoard = ProxySensorsAndActuators.BindWithSensorsAndActuators(sa);
                // Binding can yield null here, so linking only happens on success.
                if (newBoard != null)
                {
                    newBoard.LinkWithCanOpenNodeExtension(this);

                    return true;
                }
            }

            return false;
        }

        public override bool ManageRemoval()
        {
            return true;
        }
    }
}
