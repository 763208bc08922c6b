using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalmeMex.Inventory
{
	/// <summary>
	/// Items are unique by DeviceInfo.Key; adding a second item with the same key throws.
	/// </summary>
	public class CollectionDeviceInfo : KeyedCollection<string, DeviceInfo>
	{
		/// <summary>
		/// When implemented in a derived class, extracts the key from the specified element.
		/// </summary>
		/// <param name="item">The element from which to extract the key.</param>
		/// <returns>
		/// The key for the specified element.
		/// </returns>
		protected override string GetKeyForItem(DeviceInfo item)
		{
			return item.Key;
		}
		
		/// <summary>
		/// Sorts this instance.
		/// </summary>
		public void Sort()
		{
			// Items is only a List when the base collection uses its default backing list;
			// otherwise Sort does nothing.
			var list = Items as List<DeviceInfo>;
			if (list != null)
			{
				// Sorts by ordinal-sensitive string CompareTo of Key, so ordering follows the
				// current culture. A null Key throws.
				list.Sort(((di1,di2) => di1.Key.CompareTo(di2.Key)));
			}
		}

		/// <summary>
		/// Gets the list.
		/// </summary>
		/// <value>The list.</value>
		public List<DeviceInfo> List
		{
			// Returns the live backing list, so changes made through it bypass key checks.
			get{ return Items as List<DeviceInfo>; }
		}

		/// <summary>
		/// Gets the by key null if not found.
		/// </summary>
		/// <param name="key">The key.</param>
		/// <returns></returns>
		public DeviceInfo GetByKeyNullIfNotFound(string key)
		{
			// Contains followed by the indexer does two lookups; a null key throws.
			if (Contains(key))
			{
				return this[key];
			}
			return null;
		}
	}
}
