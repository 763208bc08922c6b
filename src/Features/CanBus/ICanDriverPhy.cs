/*
 * Contracts for a physical CAN driver. The driver has an id and a settable bit rate, is
 * initialized, sends one message or a batch to a numbered buffer, returns the messages it has
 * read, and is stopped. A second interface reports error-flag counters and traffic and CPU
 * statistics through out and ref parameters.
 */
using System.Collections.Generic;

namespace ZalmeMex.Features.CanBus
{
	public interface ICanDriverPhy
	{
		byte CANDriverId { get; }

		uint CanKbps { get; set; }

		bool Init();

		void Stop();

		int SendCanMsg(CanMsg msg, byte bufId);

		int SendCanMsgs(CanMsg[] canMsgs, byte bufId);

		List<CanMsg> ReadCanMsgs();
	}

	public interface ICanDriverPhyCE
	{
		void GetEflgCounter(ref int rx0Ovr, ref int rx1Ovr, ref int txb0, ref int txep, ref int rxep, ref int txwar, ref int rxwar, ref int ewarn);

		void GetStatistics(out byte canOk, out int sentCounter, out int receivedCounter, out float cpuUsage);
	}
}
