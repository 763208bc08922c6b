/*
 * A bounded unsigned integer entry with a key, which registers itself on a device, plus a helper
 * to build numbered series of such entries.
 */
using System;
using System.Collections.Generic;

using ZalmeMex.Features.Strings;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;

namespace ZalmeMex.Entry
{
	/// <summary>
	/// Uint32 entry that also has a key and auto registers
	/// </summary>
	public class EntUintCfK : EntUintCf , IEntryK
	{
		#region Properties
		public IStrPtr Key{ get; set; }
		#endregion

		#region Constructor
		public EntUintCfK (IDevice dev, string uid, uint value, uint min, uint max)
			: base(value,min,max)
		{
			Key = InternalStr.New (uid);
			// Removing any entry with the same key first means a new instance replaces an earlier
			// one instead of duplicating it.
			if (dev != null)
				if (dev.Entries.Contains (Key))
					dev.Entries.Remove (Key);

			if (dev != null)
				dev.Entries.Add (this);
		}
		#endregion

		/// <summary>
		/// Keys are numbered from 1: prefix Ch with three values gives Ch1, Ch2 and Ch3, all
		/// sharing vMin and vMax.
		/// </summary>
		public static EntUintCfK[] GetArrayEntUintCf (IDevice dev, string uidPrefix, uint[] vArray, uint vMin, uint vMax)
		{
			EntUintCfK[] retVal = new EntUintCfK[vArray.Length];
			for (int i = 0; i < vArray.Length; i++) {
				retVal [i] = new EntUintCfK (dev, uidPrefix + (i + 1).ToString (), vArray [i], vMin, vMax);
			}
			return retVal;
		}
	}
}
