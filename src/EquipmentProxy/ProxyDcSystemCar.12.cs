using ZalmeMex.CanOpen;
using ZalmeMex.Models;
using ZalmeMex.Features.CanOpen.OdEntries;

namespace ZalmeMex.EquipmentProxy
{
	public partial class ProxyDcSystemCar : ProxyDcSystem
	{
		#region Methods

		/// <summary>
		/// NoInlining keeps this method as its own call frame instead of letting the JIT merge it
		/// into callers. The same attribute appears on every member in this file.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitVodDc()
		{
			// Each entry is built from the list it belongs to, an object index, a subindex, a
			// numeric width argument, a getter and an optional setter. The created object is not
			// kept in a local here, so ListVodDcSystem is the only place it is handed to. A null
			// setter makes the entry read-only to clients: every 0x2000 to 0x2006 entry, 0x2030
			// and 0x2042 are published this way.
			new VodEntry(ListVodDcSystem, 0x2000, 1, 2, GetDccBusVoltage, null);
			new VodEntry(ListVodDcSystem, 0x2000, 2, 1, GetExtLowVoltage, null);
			new VodEntry(ListVodDcSystem, 0x2000, 3, 1, GetMainSwitch, null);
			new VodEntry(ListVodDcSystem, 0x2000, 4, 1, GetGroundedState, null);
			new VodEntry(ListVodDcSystem, 0x2000, 5, 1, GetSoftStarter, null);
			new VodEntry(ListVodDcSystem, 0x2000, 6, 1, GetBatteryCurrent, null);
			new VodEntry(ListVodDcSystem, 0x2000, 7, 1, GetBatteryState, null);
			new VodEntry(ListVodDcSystem, 0x2000, 8, 1, GetBatteryPower, null);
			new VodEntry(ListVodDcSystem, 0x2000, 9, 1, GetBatteryLastMonthEnergy, null);
			new VodEntry(ListVodDcSystem, 0x2000, 10, 1, GetCmLeftDccCurrent, null);
			new VodEntry(ListVodDcSystem, 0x2000, 11, 4, GetCmRightDccCurrent, null);
			// Subindex 13 is not registered under 0x2000. A request for it finds no entry in this
			// list, even though the numbers on either side are present.
			new VodEntry(ListVodDcSystem, 0x2000, 12, 4, GetCmExternalCurrent, null);
			new VodEntry(ListVodDcSystem, 0x2000, 14, 1, GetCmNetwork1Current, null);
			new VodEntry(ListVodDcSystem, 0x2000, 15, 1, GetCmNetwork2Current, null);
			new VodEntry(ListVodDcSystem, 0x2000, 16, 2, GetCm1StatusBit, null);
			new VodEntry(ListVodDcSystem, 0x2000, 17, 2, GetCm1TroubleBit, null);
			new VodEntry(ListVodDcSystem, 0x2001, 1, 2, GetObject2001Sub1, null);
			new VodEntry(ListVodDcSystem, 0x2001, 2, 2, GetObject2001Sub2, null);
			new VodEntry(ListVodDcSystem, 0x2001, 3, 2, GetObject2001Sub3, null);
			new VodEntry(ListVodDcSystem, 0x2001, 4, 2, GetObject2001Sub4, null);
			new VodEntry(ListVodDcSystem, 0x2001, 5, 2, GetObject2001Sub5, null);
			new VodEntry(ListVodDcSystem, 0x2001, 6, 2, GetObject2001Sub6, null);
			new VodEntry(ListVodDcSystem, 0x2001, 7, 2, GetObject2001Sub7, null);
			new VodEntry(ListVodDcSystem, 0x2001, 8, 2, GetObject2001Sub8, null);
			new VodEntry(ListVodDcSystem, 0x2002, 1, 2, GetObject2002Sub1, null);
			new VodEntry(ListVodDcSystem, 0x2002, 2, 2, GetObject2002Sub2, null);
			new VodEntry(ListVodDcSystem, 0x2002, 3, 2, GetObject2002Sub3, null);
			new VodEntry(ListVodDcSystem, 0x2004, 1, 2, GetObject2004Sub1, null);
			new VodEntry(ListVodDcSystem, 0x2004, 2, 2, GetObject2004Sub2, null);
			new VodEntry(ListVodDcSystem, 0x2004, 3, 2, GetObject2004Sub3, null);
			new VodEntry(ListVodDcSystem, 0x2004, 4, 2, GetObject2004Sub4, null);
			new VodEntry(ListVodDcSystem, 0x2004, 5, 2, GetObject2004Sub5, null);
			new VodEntry(ListVodDcSystem, 0x2004, 6, 2, GetObject2004Sub6, null);
			new VodEntry(ListVodDcSystem, 0x2006, 1, 1, GetObject2006Sub1, null);
			// From 0x2021 onward most entries also take a setter, so clients can write these
			// configuration values. The subindices under 0x2021 and 0x2023 are not contiguous, and
			// the gaps have no entries.
			new VodEntry(ListVodDcSystem, 0x2021, 1, 2, GetVbusValue, SetVbusValue);
			new VodEntry(ListVodDcSystem, 0x2021, 2, 2, GetVbusMin, SetVbusMin);
			new VodEntry(ListVodDcSystem, 0x2021, 4, 2, GetVbusCoeff, SetVbusCoeff);
			new VodEntry(ListVodDcSystem, 0x2021, 6, 2, GetVbusOffset, SetVbusOffset);
			new VodEntry(ListVodDcSystem, 0x2021, 8, 2, GetVbatOffset, SetVbatOffset);
			new VodEntry(ListVodDcSystem, 0x2021, 10, 2, GetSecondRectifierMode, SetSecondRectifierMode);
			new VodEntry(ListVodDcSystem, 0x2021, 11, 2, GetReferenceVoltage, SetReferenceVoltage);
			new VodEntry(ListVodDcSystem, 0x2022, 1, 2, GetObject2022Sub1, SetObject2022Sub1);
			new VodEntry(ListVodDcSystem, 0x2023, 1, 2, GetSoftTransition, SetSoftTransition);
			new VodEntry(ListVodDcSystem, 0x2023, 2, 2, GetSoftPower, SetSoftPower);
			new VodEntry(ListVodDcSystem, 0x2023, 3, 2, GetSoftTime, SetSoftTime);
			new VodEntry(ListVodDcSystem, 0x2023, 4, 2, GetSoftRetry, SetSoftRetry);
			new VodEntry(ListVodDcSystem, 0x2023, 8, 2, GetSoftRetryTime, SetSoftRetryTime);
			new VodEntry(ListVodDcSystem, 0x2024, 1, 1, GetObject2024Sub1, SetObject2024Sub1);
			new VodEntry(ListVodDcSystem, 0x2024, 2, 2, GetObject2024Sub2, SetObject2024Sub2);
			new VodEntry(ListVodDcSystem, 0x2024, 3, 2, GetObject2024Sub3, SetObject2024Sub3);
			new VodEntry(ListVodDcSystem, 0x2024, 4, 2, GetObject2024Sub4, SetObject2024Sub4);
			new VodEntry(ListVodDcSystem, 0x2024, 5, 2, GetObject2024Sub5, SetObject2024Sub5);
			new VodEntry(ListVodDcSystem, 0x2025, 1, 2, GetObject2025Sub1, SetObject2025Sub1);
			new VodEntry(ListVodDcSystem, 0x2025, 2, 2, GetObject2025Sub2, SetObject2025Sub2);
			new VodEntry(ListVodDcSystem, 0x2025, 3, 2, GetObject2025Sub3, SetObject2025Sub3);
			new VodEntry(ListVodDcSystem, 0x2025, 4, 2, GetObject2025Sub4, SetObject2025Sub4);
			new VodEntry(ListVodDcSystem, 0x2025, 5, 2, GetObject2025Sub5, SetObject2025Sub5);
			new VodEntry(ListVodDcSystem, 0x2025, 6, 2, GetObject2025Sub6, SetObject2025Sub6);
			new VodEntry(ListVodDcSystem, 0x2027, 1, 1, GetObject2027Sub1, SetObject2027Sub1);
			// Object 0x2030 has only subindex 1 and is read-only. The neighbouring 0x2031 exposes
			// subindices 1 to 32, each with both a getter and a setter.
			new VodEntry(ListVodDcSystem, 0x2030, 1, 4, GetObject2030Sub1, null);
			new VodEntry(ListVodDcSystem, 0x2031, 1, 4, GetObject2031Sub1, SetObject2031Sub1);
			new VodEntry(ListVodDcSystem, 0x2031, 2, 4, GetObject2031Sub2, SetObject2031Sub2);
			new VodEntry(ListVodDcSystem, 0x2031, 3, 4, GetObject2031Sub3, SetObject2031Sub3);
			new VodEntry(ListVodDcSystem, 0x2031, 4, 4, GetObject2031Sub4, SetObject2031Sub4);
			new VodEntry(ListVodDcSystem, 0x2031, 5, 4, GetObject2031Sub5, SetObject2031Sub5);
			new VodEntry(ListVodDcSystem, 0x2031, 6, 4, GetObject2031Sub6, SetObject2031Sub6);
			new VodEntry(ListVodDcSystem, 0x2031, 7, 4, GetObject2031Sub7, SetObject2031Sub7);
			new VodEntry(ListVodDcSystem, 0x2031, 8, 4, GetObject2031Sub8, SetObject2031Sub8);
			new VodEntry(ListVodDcSystem, 0x2031, 9, 4, GetObject2031Sub9, SetObject2031Sub9);
			new VodEntry(ListVodDcSystem, 0x2031, 10, 4, GetObject2031Sub10, SetObject2031Sub10);
			new VodEntry(ListVodDcSystem, 0x2031, 11, 4, GetObject2031Sub11, SetObject2031Sub11);
			new VodEntry(ListVodDcSystem, 0x2031, 12, 4, GetObject2031Sub12, SetObject2031Sub12);
			new VodEntry(ListVodDcSystem, 0x2031, 13, 4, GetObject2031Sub13, SetObject2031Sub13);
			new VodEntry(ListVodDcSystem, 0x2031, 14, 4, GetObject2031Sub14, SetObject2031Sub14);
			new VodEntry(ListVodDcSystem, 0x2031, 15, 4, GetObject2031Sub15, SetObject2031Sub15);
			new VodEntry(ListVodDcSystem, 0x2031, 16, 4, GetObject2031Sub16, SetObject2031Sub16);
			new VodEntry(ListVodDcSystem, 0x2031, 17, 4, GetObject2031Sub17, SetObject2031Sub17);
			new VodEntry(ListVodDcSystem, 0x2031, 18, 4, GetObject2031Sub18, SetObject2031Sub18);
			new VodEntry(ListVodDcSystem, 0x2031, 19, 4, GetObject2031Sub19, SetObject2031Sub19);
			new VodEntry(ListVodDcSystem, 0x2031, 20, 4, GetObject2031Sub20, SetObject2031Sub20);
			new VodEntry(ListVodDcSystem, 0x2031, 21, 4, GetObject2031Sub21, SetObject2031Sub21);
			new VodEntry(ListVodDcSystem, 0x2031, 22, 4, GetObject2031Sub22, SetObject2031Sub22);
			new VodEntry(ListVodDcSystem, 0x2031, 23, 4, GetObject2031Sub23, SetObject2031Sub23);
			new VodEntry(ListVodDcSystem, 0x2031, 24, 4, GetObject2031Sub24, SetObject2031Sub24);
			new VodEntry(ListVodDcSystem, 0x2031, 25, 4, GetObject2031Sub25, SetObject2031Sub25);
			new VodEntry(ListVodDcSystem, 0x2031, 26, 4, GetObject2031Sub26, SetObject2031Sub26);
			new VodEntry(ListVodDcSystem, 0x2031, 27, 4, GetObject2031Sub27, SetObject2031Sub27);
			new VodEntry(ListVodDcSystem, 0x2031, 28, 4, GetObject2031Sub28, SetObject2031Sub28);
			new VodEntry(ListVodDcSystem, 0x2031, 29, 4, GetObject2031Sub29, SetObject2031Sub29);
			new VodEntry(ListVodDcSystem, 0x2031, 30, 4, GetObject2031Sub30, SetObject2031Sub30);
			new VodEntry(ListVodDcSystem, 0x2031, 31, 4, GetObject2031Sub31, SetObject2031Sub31);
			new VodEntry(ListVodDcSystem, 0x2031, 32, 4, GetObject2031Sub32, SetObject2031Sub32);
			// Subindices under 0x2040 are sparse (1 to 4, 11, 12, 41, 51 and 201 to 203). Clients
			// must address these exact numbers, because nothing fills the ranges in between.
			new VodEntry(ListVodDcSystem, 0x2040, 1, 1, GetRectDownHour, SetRectDownHour);
			new VodEntry(ListVodDcSystem, 0x2040, 2, 1, GetRectDownTime, SetRectDownTime);
			new VodEntry(ListVodDcSystem, 0x2040, 3, 1, GetRecovery, SetRecovery);
			new VodEntry(ListVodDcSystem, 0x2040, 4, 1, GetHBCTime1, SetHBCTime1);
			new VodEntry(ListVodDcSystem, 0x2040, 11, 1, GetObject2040Sub11, SetObject2040Sub11);
			new VodEntry(ListVodDcSystem, 0x2040, 12, 1, GetObject2040Sub12, SetObject2040Sub12);
			new VodEntry(ListVodDcSystem, 0x2040, 41, 1, GetHBCTime2, SetHBCTime2);
			new VodEntry(ListVodDcSystem, 0x2040, 51, 1, GetHBCTime3, SetHBCTime3);
			new VodEntry(ListVodDcSystem, 0x2040, 201, 1, GetVbusFloat, SetVbusFloat);
			new VodEntry(ListVodDcSystem, 0x2040, 202, 1, GetVbusExtLow, SetVbusExtLow);
			new VodEntry(ListVodDcSystem, 0x2040, 203, 1, GetVbusNoAux, SetVbusNoAux);
			new VodEntry(ListVodDcSystem, 0x2042, 1, 4, GetVbusSourceValue, null);
			new VodEntry(ListVodDcSystem, 0x2042, 2, 4, GetVbusSource, null);
		}

		/// <summary>
		/// Returns true when the rectifier key is absent from DicoOfRectifiers, so callers can
		/// reject requests for rectifiers this unit does not have.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool IsUnknownRectifier(uint x) { return !DicoOfRectifiers.ContainsKey(x); }

		/// <summary>
		/// Formatted with two decimals using the shared CompasStaticVars number format rather than
		/// the current culture. The text sent to clients therefore keeps the same decimal separator
		/// on every machine. For example, 27.3 is always sent as two decimals, such as "27.30" with
		/// a point separator.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVbusFloat25() { return _sysModel.MyConfigVbus.Float25.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat); }

		/// <summary>
		/// The new value is written through a reference straight into the MyConfigVbus field. The
		/// bounds come from the field of the same name in MyConfigVbusMin and MyConfigVbusMax, so
		/// all three models must keep matching members. TrySet then turns the parse-and-write
		/// result into the code returned to the client.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Elements.SomeEnum.SetValueCode SetVbusFloat25(string value) { return TrySet(Elements.SomeFunctions.TryParseAndWriteFloat(value, ref _sysModel.MyConfigVbus.Float25, _sysModel.MyConfigVbusMin.Float25, _sysModel.MyConfigVbusMax.Float25)); }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVbusExtraLow() { return _sysModel.MyConfigVbus.ExtraLow.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat); }

		/// <summary>
		/// Same parse, range check and write pattern as SetVbusFloat25, applied to the ExtraLow
		/// field and its own minimum and maximum.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Elements.SomeEnum.SetValueCode SetVbusExtraLow(string value) { return TrySet(Elements.SomeFunctions.TryParseAndWriteFloat(value, ref _sysModel.MyConfigVbus.ExtraLow, _sysModel.MyConfigVbusMin.ExtraLow, _sysModel.MyConfigVbusMax.ExtraLow)); }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVbusExtraLowHyst() { return _sysModel.MyConfigVbus.ExtraLowHyst.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat); }

		/// <summary>
		/// Same pattern, applied to ExtraLowHyst. The hysteresis has its own limits, separate from
		/// those of ExtraLow.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Elements.SomeEnum.SetValueCode SetVbusExtraLowHyst(string value) { return TrySet(Elements.SomeFunctions.TryParseAndWriteFloat(value, ref _sysModel.MyConfigVbus.ExtraLowHyst, _sysModel.MyConfigVbusMin.ExtraLowHyst, _sysModel.MyConfigVbusMax.ExtraLowHyst)); }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVbusLow() { return _sysModel.MyConfigVbus.Low.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat); }

		/// <summary>
		/// Same pattern, applied to the Low field. A value outside the Low limits goes through
		/// TrySet with the failed parse result.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Elements.SomeEnum.SetValueCode SetVbusLow(string value) { return TrySet(Elements.SomeFunctions.TryParseAndWriteFloat(value, ref _sysModel.MyConfigVbus.Low, _sysModel.MyConfigVbusMin.Low, _sysModel.MyConfigVbusMax.Low)); }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVbusLowHyst() { return _sysModel.MyConfigVbus.LowHyst.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat); }

		/// <summary>
		/// Same pattern, applied to LowHyst with its own minimum and maximum.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Elements.SomeEnum.SetValueCode SetVbusLowHyst(string value) { return TrySet(Elements.SomeFunctions.TryParseAndWriteFloat(value, ref _sysModel.MyConfigVbus.LowHyst, _sysModel.MyConfigVbusMin.LowHyst, _sysModel.MyConfigVbusMax.LowHyst)); }

		/// <summary>
		/// Read-only here: no matching setter for High is defined in this file.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetVbusHigh() { return _sysModel.MyConfigVbus.High.ToString("F2", Monitoring.CompasStaticVars.TheNumberFormat); }
		#endregion
	}
}
