/*
 * A sortable key that pairs a CAN driver id with a node id, so nodes can be ordered or looked up
 * through IComparable.
 */
namespace ZalmeMex.Emulation
{
    public struct ListOfNodesKey : global::System.IComparable
    {
        uint nodeID;
        uint CANDriverID;

        public ListOfNodesKey(uint newCANDriverID, uint newNodeID)
        {
            nodeID = newNodeID;
            CANDriverID = newCANDriverID;
        }

        public int CompareTo(object obj)
        {
            if (obj is ListOfNodesKey)
            {
                ListOfNodesKey temp = (ListOfNodesKey)obj;
                // The node id decides first and the driver id only breaks ties, so (driver 2, node
                // 1) sorts before (driver 1, node 3).
                int result = this.nodeID.CompareTo(temp.nodeID);
                if (result == 0)
                    result = this.CANDriverID.CompareTo(temp.CANDriverID);
                return result;
            }
            // Null lands here too, because the is test is false for null.
            throw new global::System.ArgumentException("object is not a ListOfNodesKey");
        }
    }
}
