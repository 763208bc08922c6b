/*
 * Bus channel flags, CAN controller states, and a driver contract that waits up to a timeout for a
 * message and refreshes its statistics.
 */
using System;
using System.ServiceProcess;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Log;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.CanBus
{
	/// <summary>
	/// Channels combine bitwise, so CANChannel0 | CANChannel1 is 0x3, and All sets the low eight
	/// bits.
	/// </summary>
	[Flags]
	public enum CANChannelMask
	{
		NoChannel = 0,
		CANChannel0 = 0x1,
		CANChannel1 = 0x2,
		All = 0xFF
	}

	public enum can_state
	{
		ErrorActive = 0,
		ErrorWarning,
		ErrorPassive,
		BusOff,
		Stopped,
		Sleeping,
		Max
	}

	public interface ICanDriverPhySmart
	{
		CanMsg WaitForCanMsg(int timeoutMs);

		void UpdateStats();

		CanDeviceStats Stats { get; }
	}
}
