/*
 * Turns raw status codes from the converter into readable names. Four enums name the codes of the
 * AC input, the charger, the DC input and the output. Each method casts the raw number to one of
 * them and returns the member's name. A code with no named member comes back as its decimal
 * digits.
 */
using System.Runtime.CompilerServices;

namespace ZalmeMex.Devices.Ethernet.Gardera
{
	internal static class GarderaConverterStatus
	{
		/// <summary>
		/// A member without an explicit value takes the previous value plus one, so VacTooHighAl is
		/// 0xA2 and ACInStarting closes the run at 0xC0.
		/// </summary>
		private enum StatusAc
		{
			Ok = 0xA0,
			VacTooLowAl = 0xA1,
			VacTooHighAl,
			ImpedanceACtoohigh,
			VacTooLowSb = 0xA5,
			VacTooHighSb,
			NeutralDisturbanceError,
			AcOutNotSync = 0xAD,
			NotSyncAc = 0xAF,
			OverloadAc = 0xB2,
			VacTooLow,
			FreqAcTooLow = 0xB5,
			FreqAcTooHigh,
			Backfeed = 0xB8,
			TestIgbtStartError,
			IacOffsetNotCalibrated,
			SelfCheck,
			StartOffTestError,
			Trip,
			AcInFailure,
			TriacFailure,
			ACInStarting
		}

		private enum StatusCharger
		{
			Ok = 0xC1,
			/// <summary>
			/// NoAc through DesactivatedCharger take 0x90 to 0x96, below Ok at 0xC1, and
			/// ChargerStarting restarts the count at 0xC5.
			/// </summary>
			NoAc = 0x90,
			BatteryDisconnected,
			RemoteOff,
			ManuallyOff,
			OverloadTooLong,
			InternalModuleError,
			DesactivatedCharger,
			ChargerStarting = 0xC5,
			VdcTooLow = 0xCA,
			VdcTooHigh,
			Valim12VTooLow = 0xD3,
			CoreLinkAlarm = 0xDE
		}

		private enum StatusDc
		{
			Ok = 0xC1,
			VdcTooLowAl,
			VdcTooHighAl,
			ImpedanceDcToohigh,
			DcInStarting,
			VdcTooLow = 0xCA,
			VdcTooHigh,
			VdcTooLow2 = 0xD2,
			Valim12VTooLow,
			CoreLinkAlarm = 0xDE
		}

		internal enum StatusOut
		{
			/// <summary>
			/// Ok is 0 and the codes count up to OutBusFailure at 0x0F before the jumps to 0x13,
			/// 0x21 and 0x41.
			/// </summary>
			Ok,
			FanFailure,
			TempTooLow,
			FlashCheck,
			VrefOutOfRange,
			AlimAux1OutOfRange,
			AlimAux2OutOfRange,
			TooManyStarts,
			TripOut,
			VcapTooLow,
			VcapTooHigh,
			VoutPi2Error,
			VoutMPi2Error,
			VoutInverse,
			OverloadTooLong,
			OutBusFailure,
			RamFailure = 0x13,
			OutOfSync = 0x21,
			TempTooHigh,
			NoBus,
			BusConflict,
			NoAcDc,
			BusFailureStarting,
			ParameterQuery,
			ParameterMismatch,
			PhaseNotReady,
			Burning,
			RestrictedModule,
			BackfeedError,
			VcapTooHigh2,
			ExtClockFail,
			OverloadTriangle,
			BusBFailure = 0x41,
			BusAFailure,
			SyncBFailure,
			SyncAFailure,
			LoadSharingLow,
			LoadSharingHigh,
			VoutModify,
			Overoad,
			NbrOndAbDiff,
			ImminentStart,
			TriacNotDispo,
			ModeLimit100Pc,
			DeratingTemperature,
			DeratingPower,
			EepromError,
			BrownOutMode,
			FanLifeElapsed,
			RemoteOff,
			ManuallyOff,
			TriangleOff,
			CommBusNoise = 0x56,
			TusMissing = 0x5B,
			CoreLinkAlarm = 0x75,
			BusAbOpen,
			FanSpeedTooLow = 0x78,
			CurrentLimitation,
			VoutBelowLimit,
			VacOutOfTriacRange,
			CommBusNoiseOwnAddress
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string StatusOutToString(StatusOut statusOut)
		{
			return statusOut.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string StatusOutToString(uint a)
		{
			// The uint goes through int before the enum cast, so 0x21 gives "OutOfSync", while
			// 0x10, which has no member, gives "16".
			return ((StatusOut)(int)a).ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static StatusOut StatusOutFromInt(int a)
		{
			// There is no range check, so any int becomes a StatusOut, whether it is named or not.
			return (StatusOut)a;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string StatusAcToString(uint a)
		{
			return ((StatusAc)(int)a).ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string StatusDcToString(uint a)
		{
			return ((StatusDc)(int)a).ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string StatusChargerToString(uint a)
		{
			return ((StatusCharger)(int)a).ToString();
		}
	}
}
