/*
 * Numeric codes for the BCM variants and for the CAN commands sent to a converter.
 */
using ZalmeMex.Collections;
using ZalmeMex.Devices.CanOpen;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.CanOpen;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Devices.CanOpen.Telletia
{
	public enum BcmType
	{
		Bcm2V = 1,
		Bcm12V = 2
	}

	public enum CANCommand
	{
		ConverterVoltageAdjust = 4,
		/// <summary>
		/// It has no explicit value, so it follows ConverterVoltageAdjust and is 5.
		/// </summary>
		ConverterLoadshare,
		Locate = 63,
		RequestAlarms = 69,
		CaptureConverterCurrent = 73
	}
}
