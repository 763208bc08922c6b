/*
 * Holds DC input readings and power figures, copying them from a second instance that gathered
 * them and averaging its summed input voltage.
 */
using System.Runtime.CompilerServices;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
	public class GarderaDcInVars
	{
		public float PinDc;
		public float IinDc;
		public float VinDc;
		public uint CountSeen;
		public uint CountOkAc;
		public float OutPowerInW;
		public float InstalledPowerInW;
		public float AvailablePowerInW;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateFromTemp(GarderaDcInVars tempDcIn)
		{
			// With a zero count the old values stay, and the division never sees zero.
			if (tempDcIn.CountSeen != 0)
			{
				CountSeen = tempDcIn.CountSeen;
				// For example, a summed VinDc of 144 over a CountSeen of 3 gives 48.
				VinDc = tempDcIn.VinDc / (float)tempDcIn.CountSeen;
				IinDc = tempDcIn.IinDc;
				PinDc = tempDcIn.PinDc;
				CountOkAc = tempDcIn.CountOkAc;
				InstalledPowerInW = tempDcIn.InstalledPowerInW;
				OutPowerInW = tempDcIn.OutPowerInW;
				AvailablePowerInW = InstalledPowerInW - OutPowerInW;
			}
		}
	}
}
