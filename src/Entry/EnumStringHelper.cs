/*
 * Maps enum-like values to display strings in both directions, using a supplied dictionary and a
 * fallback value for text that matches nothing.
 */
using System;
using System.Collections.Generic;
using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;

namespace ZalmeMex.Entry
{
		/// <summary>
		/// Converts Enum value to string and vice versa
		/// </summary>
	public class EnumStringHelper<T> where T : IConvertible
	{
		private Dictionary<T, IStrPtr> _mapping;

		private T _errorState;

		public EnumStringHelper (Dictionary<T, IStrPtr> mapping, T errorState)
		{
			_mapping=mapping;
			_errorState = errorState;
		}

		public Dictionary<T, IStrPtr> Dictionary{
			get{ return _mapping;}
		}
		/// <summary>
		/// Keys without a mapping give the generic error string.
		/// </summary>
		public string EnumToString (T key)
		{
			if (_mapping.ContainsKey(key)) {
				return _mapping[key].Str;
			} 
			return CStrGeneric.Error.Str;
		}

		public IStrPtr EnumToIStrPtr (T key)
		{
			if (_mapping.ContainsKey(key)) {
				return _mapping[key];
			} 
			return CStrGeneric.Error;
		}

		/// <summary>
		/// Searches the mapped strings in enumeration order and returns the first key whose text
		/// matches exactly; null or unmatched text returns the error state.
		/// </summary>
		public T EnumFromString (string str)
		{
			if (str == null)
				return _errorState;
			foreach (KeyValuePair<T,IStrPtr> item in _mapping) {
				if (item.Value.Str == str) {
					return item.Key;
				} 
			}
			return _errorState;
		}

	}
}
