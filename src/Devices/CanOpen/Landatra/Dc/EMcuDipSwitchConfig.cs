/*
 * DIP switch settings for an MCU; Undefined is -1, and Default starts the count at zero.
 */
namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
	public enum EMcuDipSwitchConfig
	{
		Undefined = -1,
		Default,
		MCU1x6_48V,
		MCU1x6_24V,
		MCUx48_1000W,
		MCUx48_300W
	}
}
