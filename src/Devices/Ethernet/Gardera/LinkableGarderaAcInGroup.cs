/*
 * Publishes the readings of one AC input group as ten recordable elements. The constructor creates
 * a GarderaAcInVars holder (AcIn), and InitWithoutIdShifts builds one ElementData per reading with
 * an offset, label, unit, description and a pair of getter delegates. Each getter reads AcIn when
 * it is called, so changing AcIn's fields changes what is shown and recorded without rebuilding
 * the elements. Each text getter formats its field and each value getter returns the same field
 * boxed. The descriptions read _id, so the constructor must set it before InitWithoutIdShifts
 * runs.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

#pragma warning disable 169 // Field is never used

namespace ZalmeMex.Devices.Ethernet.Gardera
{
	public class LinkableGarderaAcInGroup : LinkableCollectionWithSameStartId
	{
		/// <summary>
		/// Used only in the description strings, formatted with the invariant culture, so id 3
		/// always reads "group 3" whatever the display culture.
		/// </summary>
		private readonly UInt16 _id;
		/// <summary>
		/// The reference is fixed for the object's life, but its fields are meant to change: every
		/// getter below reads them at call time.
		/// </summary>
		public readonly GarderaAcInVars AcIn;

		/// <summary>
		/// AC input group number id (1 to 8) of an Inview gateway, with its own readings; no group
		/// or subgroup text (its callers give none).
		/// </summary>
		public LinkableGarderaAcInGroup (UInt16 id) : base (null, null)
		{
			_id = id;
			AcIn = new GarderaAcInVars ();
		}

		// ReSharper disable InconsistentNaming
		private ElementData _edInputVoltage;
		private ElementData _edInputCurrent;
		private ElementData _edInputPower;
		private ElementData _edInputApparentPower;
		private ElementData _edInputFrequency;

		/// <summary>
		/// These five elements are unitless module counts, placed at offsets 5 to 9 after the five
		/// electrical readings.
		/// </summary>
		private ElementData _edNumberOfModuleDeliveringOutput;
		private ElementData _edNumberOfModuleManuallyOff;
		private ElementData _edNumberOfModuleInFailure;
		private ElementData _edNumberOfModuleSeenByT2S;
		private ElementData _edNumberOfModuleStatingAcInputOk;
		// ReSharper restore InconsistentNaming

		[MethodImpl (MethodImplOptions.NoInlining)]
		protected override void InitWithoutIdShifts ()
		{
			// The UInt32 argument is the element's offset within this collection, running 0 to 9
			// across the ten elements with each value used once. Every element is created with
			// RecordMode.DisabledByDefault.
			_edInputVoltage = new ElementData (
				this, (UInt32)0, CStrGeneric.InputVoltage, SomeEnum.Unit.Volt, GetInputVoltageText, GetInputVoltageValue, RecordMode.DisabledByDefault,
				"AC input voltage value (V) group " + _id.ToString (CultureInfo.InvariantCulture));
			_edInputCurrent = new ElementData (
				this, (UInt32)1, CStrGeneric.InputCurrent, SomeEnum.Unit.Ampere, GetInputCurrentText, GetInputCurrentValue, RecordMode.DisabledByDefault,
				"AC input current value (A) group " + _id.ToString (CultureInfo.InvariantCulture));
			_edInputPower = new ElementData (
				this, (UInt32)2, CStrGeneric.InputPower, SomeEnum.Unit.Watt, GetInputPowerText, GetInputPowerValue, RecordMode.DisabledByDefault,
				"AC input power value (W) group " + _id.ToString (CultureInfo.InvariantCulture));
			_edInputApparentPower = new ElementData (
				this, (UInt32)3, CStrInverter.InputApparentPower, SomeEnum.Unit.VA, GetInputApparentPowerText, GetInputApparentPowerValue, 
				RecordMode.DisabledByDefault,
				"AC input apparent power value (VA) group " + _id.ToString (CultureInfo.InvariantCulture));
			_edInputFrequency = new ElementData (
				this, (UInt32)4, CStrInverter.InputFrequency, SomeEnum.Unit.Hertz, GetInputFrequencyText, GetInputFrequencyValue, RecordMode.DisabledByDefault,
				"AC input frequency (Hz) group " + _id.ToString (CultureInfo.InvariantCulture));

			// Offsets switch here from cast literals to the 5u suffix form, which gives the same
			// UInt32 type.
			_edNumberOfModuleDeliveringOutput = new ElementData (
				this, 5u, CStrInverter.NumberOfModulesDeliveringOutput, SomeEnum.Unit.None, GetCountOkText, GetCountOkValue, RecordMode.DisabledByDefault,
				"Number of modules that are delivering output in the group " + _id.ToString(CultureInfo.InvariantCulture));
			_edNumberOfModuleManuallyOff = new ElementData (
				this, 6u, CStrInverter.NumberOfModulesManuallyOff, SomeEnum.Unit.None, GetCountManuallyOffText, GetCountManuallyOffValue, RecordMode.DisabledByDefault,
				"Number of modules manually off in the group " + _id.ToString(CultureInfo.InvariantCulture));
			_edNumberOfModuleInFailure = new ElementData (
				this, 7u, CStrInverter.NumberModulesFailure, SomeEnum.Unit.None, GetCountKoText, GetCountKoValue, RecordMode.DisabledByDefault,
				"Number of modules that are not delivering output due to a failure in the group " + _id.ToString(CultureInfo.InvariantCulture));
			_edNumberOfModuleSeenByT2S = new ElementData (
				this, 8u, CStrInverter.NumberOfModuleSeen, SomeEnum.Unit.None, GetCountSeenText, GetCountSeenValue, RecordMode.DisabledByDefault,
				"Number of modules seen by T2S in the group " + _id.ToString(CultureInfo.InvariantCulture));
			_edNumberOfModuleStatingAcInputOk = new ElementData (
				this, 9u, CStrInverter.NumberModulesACInputOk, SomeEnum.Unit.None, GetCountAcInOkText, GetCountAcInOkValue, RecordMode.DisabledByDefault,
				"Number of modules stating AC input is OK group " + _id.ToString(CultureInfo.InvariantCulture));

		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private string GetInputVoltageText ()
		{
			// Uses the culture's default numeric format, unlike current and frequency, which use
			// fixed two-decimal "F2" formatting.
			return AcIn.VinAc.ToString (StringMgr.TheCultureInfo);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private object GetInputVoltageValue ()
		{
			// The boxed raw value is returned for recording, so its type follows the field type in
			// GarderaAcInVars, not the formatted text.
			return AcIn.VinAc;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private string GetInputCurrentText ()
		{
			// "F2" always shows two decimals with the separator of StringMgr.TheNumberFormat, so
			// 12.5 becomes "12.50" and 12 becomes "12.00".
			return AcIn.IinAc.ToString ("F2", StringMgr.TheNumberFormat);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private object GetInputCurrentValue ()
		{
			// Returns the raw field rather than the rounded text, so the recorded value keeps its
			// full precision.
			return AcIn.IinAc;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private string GetInputPowerText ()
		{
			return AcIn.PinAcW.ToString (StringMgr.TheCultureInfo);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private object GetInputPowerValue ()
		{
			return AcIn.PinAcW;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private string GetInputApparentPowerText ()
		{
			return AcIn.PinAcVa.ToString (StringMgr.TheCultureInfo);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private object GetInputApparentPowerValue ()
		{
			return AcIn.PinAcVa;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private string GetInputFrequencyText ()
		{
			// Same fixed two-decimal formatting as the current, so 50 is shown as "50.00".
			return AcIn.AcInFreq.ToString ("F2", StringMgr.TheNumberFormat);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private object GetInputFrequencyValue ()
		{
			return AcIn.AcInFreq;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private string GetCountOkText ()
		{
			// The count getters from here on all format with the culture's default numeric format,
			// with no fixed decimal places.
			return AcIn.CountOk.ToString (StringMgr.TheCultureInfo);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private object GetCountOkValue ()
		{
			return AcIn.CountOk;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private string GetCountManuallyOffText ()
		{
			return AcIn.CountManuallyOff.ToString (StringMgr.TheCultureInfo);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private object GetCountManuallyOffValue ()
		{
			return AcIn.CountManuallyOff;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private string GetCountKoText ()
		{
			// Reads CountKo, the field whose element is described as modules not delivering output
			// because of a failure.
			return AcIn.CountKo.ToString (StringMgr.TheCultureInfo);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private object GetCountKoValue ()
		{
			return AcIn.CountKo;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private string GetCountSeenText ()
		{
			// Reads CountSeen, the field behind the element described as modules seen by T2S.
			return AcIn.CountSeen.ToString (StringMgr.TheCultureInfo);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private object GetCountSeenValue ()
		{
			return AcIn.CountSeen;
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private string GetCountAcInOkText ()
		{
			return AcIn.CountAcInOk.ToString (StringMgr.TheCultureInfo);
		}

		[MethodImpl (MethodImplOptions.NoInlining)]
		private object GetCountAcInOkValue ()
		{
			// Like every value getter in this class, returns the field boxed as an object, so the
			// recorded type follows the field's type in GarderaAcInVars.
			return AcIn.CountAcInOk;
		}
	}
}
