/*
 * Pairs a CAN driver id with a node id, giving the key for the lists of emulated nodes that
 * EmulatedNode fills.
 */
using System;

namespace ZalmeMex.Features.Emulation
{
    //key into a dictionary with lots of nodes
    public struct ListOfNodesKey : IComparable
    {
        //globals write

        private uint nodeID;
        private uint CANDriverID;

        //methods write

        public ListOfNodesKey(uint newCANDriverId, uint newNodeId)
        {
            nodeID = newNodeId;
            CANDriverID = newCANDriverId;
        }

        /// <summary>
        /// Orders by node id first; driver id only breaks ties, so (driver 2, node 3) sorts before
        /// (driver 1, node 4). Any other object, null included, throws ArgumentException.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ListOfNodesKey)
            {
                var ldObj = (ListOfNodesKey) obj;
                var result = nodeID.CompareTo(ldObj.nodeID);
                return result != 0 ? result : CANDriverID.CompareTo(ldObj.CANDriverID);
            }
            throw new ArgumentException("object is not a ListOfNodesKey");
        }
    }
}
