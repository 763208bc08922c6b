/*
 * Holds the AC input figures for a Gardera device and refreshes them from a second instance that
 * holds summed readings.
 */
using System.Runtime.CompilerServices;
namespace ZalmeMex.Devices.Ethernet.Gardera
{

	public class GarderaAcInVars
	{
		public uint CountOk=0;
		public uint CountManuallyOff=0;
		public uint CountKo=0;
		public float PinAcVa=0;
		public float PinAcW=0;
		public float AcInFreq=0;
		public float VinAc=0;
		public float IinAc=0;
		public uint  CountSeen=0;
		public uint CountAcInOk=0;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateFromTemp(GarderaAcInVars tempAcIn)
		{

			// With nothing seen, the stored values are kept and no division by zero happens below.
			if (tempAcIn.CountSeen == 0) return;

			// Voltage and frequency are averaged over CountSeen, so a sum of 690 over 3 gives 230;
			// power, current and counts are copied as they stand.
			this.VinAc = tempAcIn.VinAc / tempAcIn.CountSeen;
			this.AcInFreq = tempAcIn.AcInFreq / tempAcIn.CountSeen;
			this.PinAcW = tempAcIn.PinAcW;
			this.IinAc = tempAcIn.IinAc;

			this.CountKo = tempAcIn.CountKo;
			this.CountAcInOk = tempAcIn.CountAcInOk;
			this.CountManuallyOff = tempAcIn.CountManuallyOff;
			this.PinAcVa = tempAcIn.PinAcVa;
			this.CountSeen = tempAcIn.CountSeen;
			this.CountOk = tempAcIn.CountOk;
		}
	}
}
