/*
 * Describes one kind of LSS device by vendor id, product id and an optional revision number, and
 * decides whether a CanOpenNode is of that kind. IsOfMyType first compares the node's object
 * dictionary identity, but only when the revision number is 0. Otherwise it compares the node's
 * assigned LSS info, accepting either a group match with any revision or an exact revision match.
 * GetRandomDeviceInfo builds emulated LSS device info with serial numbers from a counter shared by
 * all instances.
 */
using ZalmeMex.Features.CanOpen.DeviceProfiles;
using ZalmeMex.Features.CanBus;

namespace ZalmeMex.Features.CanOpen.Lss
{
    /// <summary>
    /// Each LssDev has a specific VendorId, ProductId
    /// but also 
    /// RevisionNumber
    /// which if != 0 (0 denotes a system product managed within a design group), the Revision number SHALL be matched by exactly the corresponding
    /// Revision Number of the Node in identification period
    /// 
    /// </summary>
    public class LssDev
    {
        public uint VendorId;
        public uint ProductId;
        /// <summary>
        /// Stays 0 when the shorter constructor is used, which makes the type group-managed.
        /// </summary>
        public uint RevisionNumber;

        public string Description;

        public bool ManagedWithinAGroup
        {
            get { return RevisionNumber == 0; }
        }
        public LssDev(string description, uint vendorId, uint productId)
        {
            this.VendorId = vendorId;
            this.ProductId = productId;
            Description = description;
        }
        public LssDev(string description, uint vendorId, uint productId, uint revisionNumber)
        {
            this.VendorId = vendorId;
            this.ProductId = productId;
            Description = description;
            RevisionNumber = revisionNumber;
        }

        public bool IsOfMyType(CanOpenNode node)
        {
            if(node == null)
            {
                return false;
            }
            // This path needs a revision of 0, so a type with a specific revision can only match
            // through the LSS info below.
            if (node.TheObjDictStdDeviceEntry != null && ManagedWithinAGroup)
            {
                if (node.TheObjDictStdDeviceEntry.OdVendorId.Value == VendorId && node.TheObjDictStdDeviceEntry.OdProductCode.Value == ProductId)
                {
                    node.CanOpenMgr.CompasGlobals.LogMgr.LogRd.Notice("MATCH A");
                    return true;
                }
            }

            
            // Both helpers read InfoCo.LssInfo, so they run only for LSS-assigned nodes that have
            // that info set.
            if (node.InfoCo.Assignment == DeviceInfoCanNode.EAssignment.LSS && node.InfoCo.LssInfo != null)
            {
                if (NodeMatchesAsProductGroupType(node) || NodeMatchesAsProductSpecificType(node))
                {
                    node.CanOpenMgr.CompasGlobals.LogMgr.LogRd.Notice("MATCH B");
                    return true;
                }

             }
            return false;
        }

        private bool NodeMatchesAsProductGroupType(CanOpenNode node)
        {
            if (node.InfoCo.LssInfo.VendorId == VendorId && node.InfoCo.LssInfo.ProductId == ProductId && ManagedWithinAGroup)
            {
                return true;
            }
            return false;
        }

        private bool NodeMatchesAsProductSpecificType(CanOpenNode node)
        {
            // This also matches a group-managed type (revision 0) when the node reports revision
            // 0.
            if (node.InfoCo.LssInfo.VendorId == VendorId && node.InfoCo.LssInfo.ProductId == ProductId && (RevisionNumber == node.InfoCo.LssInfo.RevisionNumber))
            {
                return true;
            }
            return false;
        }

        private static uint _serialCounter = 0;
        /// <summary>
        /// Emulation with a Serial Number Which is changed each time
        /// </summary>
        /// <returns></returns>
        public DeviceInfoCanNode GetRandomDeviceInfo(byte driverId, byte nodeId, uint revNbr)
        {
            // Incremented before use, so serial numbers start at 1 and are shared across every
            // LssDev instance.
            _serialCounter++;
           // Stores the revNbr argument rather than this RevisionNumber, and sets additional
           // information to 0.
           DeviceInfoCanNode ret = new DeviceInfoCanNode
            {
                Protocol = DeviceInfoCanNode.EProtocol.CANopen,
                DriverId = driverId,
                Emulated = true,
                Assignment = DeviceInfoCanNode.EAssignment.LSS,
                LssInfo = new LssDeviceInfo(driverId, VendorId, ProductId, revNbr, _serialCounter, nodeId, 0),
                NodeId = nodeId
            };
            return ret;
        }
    }
}
