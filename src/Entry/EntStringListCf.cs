/*
 * A string entry limited to a list of choices, held either as a fixed list or produced by a
 * delegate on each access, with the delegate taking priority. SetFromString and ApplyParams form
 * the write path: a choice is resolved, optionally prechecked, stored, and then OnChange is fired.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using ZalmeMex.Features.Strings;
using ZalmeMex.Elements;
using SetValueCode = ZalmeMex.Elements.SomeEnum.SetValueCode;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// A entry where the value is a string
	/// </summary>
	public class EntStringListCf : EntString, IEntryW, IListOfChoice,IPreCheck<string>, IEntEnumDico {
		#region Variables
		public delegate List<string> DelGetAllowedValues ();
		/// <summary>
		/// Set only by the delegate constructor; when non-null it is used instead of AllowedValues.
		/// </summary>
		private DelGetAllowedValues _onGetAllowedValues;
		public List<string> AllowedValues;
		#endregion

		#region Properties
		public DelOnChange OnChange { get; set; }
		public DelPreCheck<string> Precheck {
			get;
			private set;
		}
		#endregion

		#region Constructor
		public EntStringListCf WithPreCheck (DelPreCheck<string> preCheck)
		{
			Precheck = preCheck;
			return this;
		}

		public EntStringListCf (string value, List<string> allowedValues, DelOnChange onchange)
			: base (value)
		{
			AllowedValues = allowedValues;
			OnChange = onchange;
		}

		public EntStringListCf (string value, DelGetAllowedValues getAllowedValues, DelOnChange onchange)
			: base (value)
		{
			_onGetAllowedValues = getAllowedValues;
			OnChange = onchange;
		}
		#endregion

		/// <summary>
		/// Accepts either an exact choice or its position. With choices Off and On, "On" is applied
		/// directly, while "1" goes to TryParseAndWriteInt with bounds 0 and 1 and, on success,
		/// applies vals[1]. Having no list, or any exception, gives BadArgument.
		/// </summary>
		public SetValueCode SetFromString (string value)
		{
			SetValueCode retVal = SetValueCode.BadArgument;
			try {
					List<string> vals = ListOfChoices;
					if (vals == null)
						return retVal;

					if (vals.Contains(value)) {
						retVal = ApplyParams(value);
					} else {
						int iVal=-1;
						if (SomeFunctions.TryParseAndWriteInt (value, ref iVal,false,0,vals.Count-1)) {
							retVal = ApplyParams(vals[iVal]);
						}
					}

			} catch {
				retVal = SetValueCode.BadArgument;
			}
			return retVal;
		}
		public object Obj {
			get {
				// Returns the position of Value, -1 when Value is not in the list, or 0 when there
				// is no list.
				var vals = ListOfChoices;
				if (vals != null)
					return vals.FindIndex (a => a == Value);
				
				return 0;
			}
		}
		public SetValueCode ApplyParams (string value)
		{
			if (Precheck != null) {
				SetValueCode prec = Precheck (value);
				if (prec != SetValueCode.Ok)
					return prec;
			}

			Value = value;
			// OnChange fires on every accepted write, even when the value is unchanged.
			if (OnChange != null)
				OnChange ();
			return SetValueCode.Ok;
		}
		/// <summary>
		/// Keys are list positions, so choices Off, On map 0 to Off and 1 to On; with no list the
		/// dictionary is empty.
		/// </summary>
		public Dictionary<int, string> GetEnumDico ()
		{
			Dictionary<int, string> retVal = new Dictionary<int, string> ();
			List<string> vals = null;
			if (_onGetAllowedValues != null) {
				vals = _onGetAllowedValues ();
			} else {
				vals = AllowedValues;
			}
			if (vals != null) {
				for (int i = 0; i < vals.Count; i++) {
					retVal.Add (i, vals [i]);
				}
			}
			return retVal;
		}

		public List<string> ListOfChoices {
			get { 
				if (_onGetAllowedValues != null)
					return _onGetAllowedValues ();
				return AllowedValues;
			}
		}
	}
}
