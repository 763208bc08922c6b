/*
 * Internal contract for a CAN channel. It reads and writes messages, exposes a queue of received
 * messages and a priority send queue, accepts simulated received messages, reports bus problems
 * and the driver type, and builds HTML status text.
 */
using System.Text;

namespace ZalmeMex.Features.CanBus
{
	internal interface IPhysicalCANChannel
	{
		bool CanBusProblem { get; }

		byte CanDriverId { get; }

		void ReadWriteCANMsgs();

		int GetQueuedMsgSize();

		CanMsg GetQueuedMsg();

		int GetQueuedMsgToSendHpSize();

		StringBuilder GetHtmlCanInfo();

		void AddToPrioritySendMessageQueue(uint id, byte len, byte[] datas);

		void AddSimulatedReceivedMsg(CanMsg aCANMsg);

		int GetTypeOfDriver();

		bool HaveBusDetails();
	}
}
