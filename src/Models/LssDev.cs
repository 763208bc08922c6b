/*
 * Describes an expected CANopen device type by vendor, product and revision, and decides whether a
 * given node is of that type. A zero revision marks the type as managed within a group, matching
 * any revision of the vendor and product pair. A nonzero revision requires an exact revision match
 * on LSS nodes. GetRandomDeviceInfo builds emulated LSS node info whose serial number comes from a
 * static counter shared by all instances.
 */
using ZalmeMex.CanOpen;
using ZalmeMex.CanOpen.Nodes;
using ZalmeMex.Inventory;

namespace ZalmeMex.Models
{
    using LssDeviceInfo = ZalmeMex.Features.CanOpen.Lss.LssDeviceInfo;

    public class LssDev
    {
        public uint VendorId;
        public uint ProductId;
        public uint RevisionNumber;
        public string Description = "";
        private static uint serialCounter = 0;

        /// <summary>
        /// RevisionNumber 0 gives true, and revision 3 gives false, so only exact-revision LSS
        /// matching applies.
        /// </summary>
        public bool ManagedWithinAGroup
        {
            get { return RevisionNumber == 0; }
        }

        /// <summary>
        /// RevisionNumber stays 0, so a type built with this constructor is group-managed.
        /// </summary>
        public LssDev(string description, uint vendorId, uint productId)
        {
            VendorId = vendorId;
            ProductId = productId;
            Description = description;
        }

        public LssDev(string description, uint vendorId, uint productId, uint revisionNumber)
        {
            VendorId = vendorId;
            ProductId = productId;
            Description = description;
            RevisionNumber = revisionNumber;
        }

        public bool IsOfMyType(CanOpenNode node)
        {
            // A device whose LSS identity is not known (vendor 0) matches no node; else every node reading 0
            // would be taken for it.
            if (VendorId == 0) return false;
            // The standard object dictionary identity is used only for group-managed types; a type
            // with a nonzero revision cannot match here.
            if (node.TheObjDictStdDeviceEntry != null)
            {
                //this is not a LSS device, so we simply want to match a normal node
                if (ManagedWithinAGroup && node.TheObjDictStdDeviceEntry.OdVendorId.Value == VendorId && node.TheObjDictStdDeviceEntry.OdProductCode.Value == ProductId)
                {
                    return true;
                }
            }
            // Reached even when the standard-entry check above failed, so an LSS node can still
            // match by its LSS identity.
            if (node.InfoCO.IsLss && node.InfoCO.LssInfo != null)
            {
                if (NodeMatchesAsProductGroupType(node) || NodeMatchesAsProductSpecificType(node))
                {
                    return true;
                }
            }
            return false;
        }

        private bool NodeMatchesAsProductGroupType(CanOpenNode node)
        {
            if (node.InfoCO.LssInfo.VendorId == VendorId && node.InfoCO.LssInfo.ProductId == ProductId && ManagedWithinAGroup)
            {
                return true;
            }
            return false;
        }

        private bool NodeMatchesAsProductSpecificType(CanOpenNode node)
        {
            if (node.InfoCO.LssInfo.VendorId == VendorId && node.InfoCO.LssInfo.ProductId == ProductId && RevisionNumber == node.InfoCO.LssInfo.RevisionNumber)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The counter is shared by all instances, so serials rise across every type, with 1 for
        /// the first call anywhere; nodeId is cast to byte, so 300 becomes 44 in LssInfo while
        /// NodeId keeps 300.
        /// </summary>
        public DeviceInfoCanOpenNode GetRandomDeviceInfo(uint DriverId, uint nodeId, uint revNbr)
        {
            serialCounter++;
            return
                new DeviceInfoCanOpenNode
                    {
                        DriverId = DriverId,
                        Emulated = true,
                        IsLss = true,
                        LssInfo = new LssDeviceInfo(VendorId, ProductId,revNbr,serialCounter,(byte)nodeId, 0),
                        NodeId = nodeId
                    };
        }
    }
}
