/*
 * A bounded unsigned integer entry that notifies through OnChange when its value changes and can
 * reject values through an optional precheck. Both public setters go through SetFromStringOnChange
 * and differ only in whether the precheck runs.
 */
using System;

using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;
using SetValueCode = ZalmeMex.Elements.SomeEnum.SetValueCode;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// Uint entry with onchange delegate and precheck
	/// </summary>
	public class EntUintCfWithOnChange : EntUintCf, IOnChange, IPreCheck<uint>
	{
		#region Properties
		public DelOnChange OnChange{ get; set; }
		public DelPreCheck<uint>  Precheck{ get; private set; }
		#endregion

		#region Constructor
		public EntUintCfWithOnChange (uint value, uint min, uint max, DelOnChange onchange)
			: base(value,min,max)
		{
			OnChange = onchange;
		}
		#endregion

		public EntUintCfWithOnChange WithPrecheck (DelPreCheck<uint> precheck)
		{
			Precheck = precheck;
			return this;
		}

		#region IStringifiable Members
		public override   SetValueCode SetFromString (string value)
		{
			return SetFromStringOnChange (value, true);
		}
		/// <summary>
		/// Skips the precheck but keeps the Min..Max conversion check.
		/// </summary>
		public SetValueCode SetFromStringWithoutPrecheck (string value)
		{
			return SetFromStringOnChange (value, false);
		}

		/// <summary>
		/// Converting fails for text outside Min..Max, which yields the range error with both
		/// limits formatted in CompasStaticVars.TheCultureInfo.
		/// </summary>
		SetValueCode SetFromStringOnChange (string value, bool withPrecheck)
		{
			uint newval = 0;
			if (Convert (value, out newval)) {
				if (withPrecheck && Precheck != null) {
					SetValueCode valid = Precheck (newval);
					// Any code that SetValueSuccess accepts lets the value through, not only Ok;
					// other codes are returned as they are and Value is left unchanged.
					if (!SomeEnum.SetValueSuccess (valid))
						return valid;
				}

				// OnChange fires only on an actual change, yet an equal value still returns Ok.
				if (Value != newval) {
					Value = newval;
					if (OnChange != null)
						OnChange ();
				}
				return SetValueCode.Ok;
			}
			return SetValueCode.InvalidData.NotInValidRange(Min.ToString(CompasStaticVars.TheCultureInfo),Max.ToString(CompasStaticVars.TheCultureInfo));
		}

		#endregion
	}
}
