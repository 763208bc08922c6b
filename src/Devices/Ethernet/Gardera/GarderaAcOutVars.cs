/*
 * Holds AC output figures for a Gardera device's inverters and refreshes them from a second
 * instance that holds summed readings. Frequency and voltage are averaged over the inverters seen
 * and the rest is copied. Apparent output power, available power and the percentage ratios are
 * then derived from those values.
 */
using System.Runtime.CompilerServices;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
	public class GarderaAcOutVars
	{
		public float RatioAvailableW=0;
		public float RatioAvailableVa=0;
		public float RatioInstalledW=0;
		public float AvailablePowerInVa=0;
		public float Vout=0;
		public float Iout=0;
		public uint CountOndCfg=0;
		public uint Redundancy=0;
		public float AcOutFreq=0;
		public float PinDc;
		public float PinAcW=0;
		public float PinAcVa=0;
		public float OutPowerInVa;
		public float OutPowerInW=0;
		public float InstalledPowerInW=0;
		public float InstalledPowerInVa=0;
		public float AvailablePowerInW=0;
		public float RatioInstalledVa=0;
		public uint CountInvSeen=0;
		public uint CountInvOk=0;
		public uint CountInvManuallyOff=0;
		public uint CountInvKo=0;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateFromTemp(GarderaAcOutVars tempAcOut)
		{
			// Without any inverter seen, the previous values are kept and no division by zero
			// happens.
			if (tempAcOut.CountInvSeen == 0) return;

			this.AcOutFreq = tempAcOut.AcOutFreq / tempAcOut.CountInvSeen;
			this.CountInvKo = tempAcOut.CountInvKo;
			this.CountInvManuallyOff = tempAcOut.CountInvManuallyOff;
			this.CountOndCfg = tempAcOut.CountOndCfg;
			this.PinAcVa = tempAcOut.PinAcVa;
			this.PinAcW = tempAcOut.PinAcW;
			this.Redundancy = tempAcOut.Redundancy;
			this.PinDc = tempAcOut.PinDc;
			this.CountInvSeen = tempAcOut.CountInvSeen;
			this.CountInvOk = tempAcOut.CountInvOk;
			this.Vout = tempAcOut.Vout / tempAcOut.CountInvSeen;
			this.Iout = tempAcOut.Iout;

			this.OutPowerInW = tempAcOut.OutPowerInW;
			// Uses the averaged voltage and the copied current, so it must follow both assignments
			// above; 230 V and 10 A give 2300 VA.
			this.OutPowerInVa = this.Vout*this.Iout;

			this.InstalledPowerInVa = tempAcOut.InstalledPowerInVa;
			this.InstalledPowerInW = tempAcOut.InstalledPowerInW;

			this.AvailablePowerInW = this.InstalledPowerInW - this.OutPowerInW;
			this.AvailablePowerInVa = this.InstalledPowerInVa - this.OutPowerInVa;

			// With 3000 W installed and 1200 W out, available is 1800 W, RatioAvailableW 60 and
			// RatioInstalledW 40; these are float divisions, so zero installed power gives
			// infinity or NaN instead of throwing.
			this.RatioAvailableVa = (100 * this.AvailablePowerInVa) / this.InstalledPowerInVa;
			this.RatioAvailableW = (100 * this.AvailablePowerInW) / this.InstalledPowerInW;

			this.RatioInstalledW = (100 * this.OutPowerInW) / this.InstalledPowerInW;
			this.RatioInstalledVa = (100 * this.OutPowerInVa) / this.InstalledPowerInVa;
		}// end public UpdateFromTemp
	}
}
