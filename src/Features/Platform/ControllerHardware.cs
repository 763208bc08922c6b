namespace ZalmeMex.Features.Platform
{
	/// <summary>
	/// The board the monitoring runs on (PlatformMgr.Hardware); Unknown until the platform has
	/// detected it.
	/// </summary>
	public enum ControllerHardware
	{
		Unknown,
		MCU,
		Ucc,
		EvaluationBoard,
		InviewS,
		InviewSSlot,
		InviewXC,
		InviewXCMIL,
		InviewXPLUS,
		InviewX,
		Utl,
		Orison,
		Jema,
		Raspberry
	}

	/// <summary>
	/// The system-on-module of the WinCE boards (PlatformMgr.TheSomBoard).
	/// </summary>
	public enum SomBoard
	{
		Unknown,
		Pxa270,
		Pxa300,
		Vf50
	}
}
