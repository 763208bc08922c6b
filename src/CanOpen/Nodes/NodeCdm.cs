/*
 * Represents a CANopen node recognised by matching software of PellaNors.SysCdm; it adds no object
 * entries to the base node.
 */
using ZalmeMex.Inventory;
using CanOpenNodeType = ZalmeMex.Features.CanOpen.CanOpenNodeType;
using ZalmeMex.Models;
using ZalmeMex.Monitoring;

namespace ZalmeMex.CanOpen.Nodes
{
    public class NodeCdm : CanOpenNode
    {
        public static  bool NodeIsOfMyType(CanOpenNode anode) {        
            return anode.IsMatchingSoftwareOfProduct(PellaNors.SysCdm);
        }        

        public NodeCdm(CompasGlobals compasMonitoringGlobals,CANOpen localCANOpen,DeviceInfoCanOpenNode dic)
            : base(compasMonitoringGlobals,localCANOpen,dic)
        {
            // Marks construction done and tags the node as CDM once the base constructor has run.
            NodeFullyCreated = true;
            MyCanOpenNodeType = CanOpenNodeType.CDM;
        }
    }
}
