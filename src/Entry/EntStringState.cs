/*
 * An integer state entry whose text form is looked up in a mapping from state values to strings;
 * the state and the value are plain stored fields.
 */
using System.Collections.Generic;

using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;
using ZalmeMex.Features.Time;


namespace ZalmeMex.Entry
{
	/// <summary>
	/// State entry where state is int and a string will be found in the mapping
	/// </summary>
	public class EntStringState : IEntryInt
	{
		public Dictionary<int, IStrPtr> MappingDictionary;
		#region Properties

		private EEntState _entState;
		private int _val;
		#endregion

		#region Constructor
		public EntStringState (Dictionary<int, IStrPtr> mapping, int val)
			: base()
		{
			MappingDictionary=mapping;
			Value = val;
		}
		#endregion
		/// <summary>
		/// A state with no mapping entry yields the literal text Error rather than throwing.
		/// </summary>
		public string ValueString {
			get {
				if (MappingDictionary.ContainsKey(Value)) {
					return MappingDictionary[Value].Str;
				} 
				return "Error";
			}
		}

		public object Obj {
			get {
				return Value;
			}
		}
		public EEntState EntState {
			get { return _entState; }
			set { _entState = value; }
		}
		public int Value {
			get { return _val; }
			set { _val = value; }
		}
	}
}
