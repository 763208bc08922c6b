using System;
using ZalmeMex.CanOpen.Nodes;

namespace ZalmeMex.CanOpen
{
	/// <summary>
	/// Transmit PDO of a CanOpenNode: the node sends it by itself, or on a remote request when
	/// RefreshTimems is not 0.
	/// </summary>
	public class TpdoEnt
	{
		/// <summary>
		/// Called with the bytes of each received PDO and the length of the message.
		/// </summary>
		public delegate void OnReceivedPdo(byte[] thebytes, byte length);

		public OnReceivedPdo OnReceivedPDO;

		private readonly byte _id;
		public int RefreshTimems;
		public int NextTick;
		public bool UpdateReceived;
		public bool Valid;

		private readonly CanOpenNode _theCanOpenNode;

		public TpdoEnt(CanOpenNode aCONode, byte id, int aRefreshTimeMilliseconds)
		{
			NextTick = Environment.TickCount;
			_theCanOpenNode = aCONode;
			_id = id;
			RefreshTimems = aRefreshTimeMilliseconds;
			// Only the first entry of an id is polled by the node.
			bool foundId = false;
			for (int i = 0; i < _theCanOpenNode.EntriesTpdoEnt.Count; i++)
				if (_theCanOpenNode.EntriesTpdoEnt[i]._id == _id)
					foundId = true;
			if (!foundId)
				_theCanOpenNode.EntriesTpdoEnt.Add(this);
		}

		public void OnReivedPDOStandard(byte[] thebytes, byte length)
		{
			UpdateReceived = true;
			Valid = true;
			if (OnReceivedPDO != null)
				OnReceivedPDO(thebytes, length);
		}

		private void ResetWaitTick()
		{
			NextTick = Environment.TickCount + RefreshTimems;
		}

		/// <summary>
		/// Asks the node for the PDO with a remote request.
		/// </summary>
		public void AskRefresh()
		{
			UpdateReceived = false;
			ResetWaitTick();
			if (_theCanOpenNode.CANOpen != null)
				_theCanOpenNode.CANOpen.TpdoRemoteRequest(_theCanOpenNode.MyNodeId, _id);
		}
	}
}
