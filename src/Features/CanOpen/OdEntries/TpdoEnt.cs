using System;
using ZalmeMex.Features.Time;
using CanOpenNode = ZalmeMex.CanOpen.Nodes.CanOpenNode; // the running nodes (Features.CanOpen's is a repeat, out)
using TimeMgr = ZalmeMex.Monitoring.CompasStaticVars; // the running version's tick count (TimeMgr's cache is refreshed by no running thread)

namespace ZalmeMex.Features.CanOpen.OdEntries
{
    /// <summary>
    /// Transmit pdo entry of a CanOpenNode
    /// </summary>
    public class TpdoEnt
    {
        #region Delegates
        /// <summary>
        /// Delegate called when a pdo is received
        /// </summary>
        /// <param name="thebytes">The bytes for that pdo</param>
        /// <param name="length">The length of the message</param>
        public delegate void OnReceivedPdoDelegate(byte[] thebytes, byte length);
        #endregion
        /// <summary>
        /// Handler called when a pdo is received
        /// </summary>
        public OnReceivedPdoDelegate OnReceivedPdo;
 
        private readonly byte _id;
        /// <summary>
        /// The refresh time in milliseconds
        /// </summary>
        public int RefreshTimems;
        /// <summary>
        /// The tick of the next refresh
        /// </summary>
        public int NextTick;
        /// <summary>
        /// Set to true whenever there is an update that has been acted upon
        /// </summary>
        public bool UpdateReceived;
        /// <summary>
        /// Set to true once a pdo has been received
        /// </summary>
        public bool Valid;

        private readonly CanOpenNode _theCanOpenNode;

        /// <summary>
        /// Constructor to create a TpdoEnt
        /// </summary>
        /// <param name="canOpenNode">The CanOpenNode where it belongs</param>
        /// <param name="id">id</param>
        /// <param name="aRefreshTimeMilliseconds">The refresh time in milliseconds</param>
        public TpdoEnt(CanOpenNode canOpenNode, byte id, int aRefreshTimeMilliseconds)
        {
            // The entry counts as due immediately. A refresh pushes NextTick out by RefreshTimems.
            NextTick = TimeMgr.CachedTickCount;
            _theCanOpenNode = canOpenNode;
            _id = id;
            RefreshTimems = aRefreshTimeMilliseconds;
            bool foundId = false;
            // Only the first entry with a given id is registered with the node. A later duplicate
            // is still constructed but is never added to EntriesTpdoEnt.
            for (int i = 0; i < _theCanOpenNode.EntriesTpdoEnt.Count; i++)
                if (_theCanOpenNode.EntriesTpdoEnt[i]._id == _id)
                    foundId = true;
            if (!foundId)
             _theCanOpenNode.EntriesTpdoEnt.Add(this);
        }

        /// <summary>
        /// Method to receive a pdo
        /// </summary>
        /// <param name="thebytes">The bytes for that pdo</param>
        /// <param name="length">The lenght of the message</param>
        public void OnReivedPdoStandard(byte[] thebytes, byte length)
        {
            // The flags are set before the handler runs, so the handler already sees the entry as
            // valid and updated.
            UpdateReceived = true;
            Valid = true;
            if (OnReceivedPdo != null)
                OnReceivedPdo.Invoke(thebytes, length);
        }

        private void ResetWaitTick()
        {
            // This can overflow near int.MaxValue. The tick then wraps to a negative value.
            NextTick = TimeMgr.CachedTickCount + RefreshTimems;
        }

        /// <summary>
        /// Sends a remote request to try to send the pdo
        /// </summary>
        public void AskRefresh()
        {
            // The flag is cleared and the timer restarted before the request is sent, so a reply
            // that arrives during the call still sets UpdateReceived.
            UpdateReceived = false;
            ResetWaitTick();
            _theCanOpenNode.CANOpen.TpdoRemoteRequest(_theCanOpenNode.MyNodeId, _id);
        }
    }
}
