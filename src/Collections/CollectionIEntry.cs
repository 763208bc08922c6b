using System.Collections.ObjectModel;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Collections
{
	/// <summary>
	/// Entries of a device, kept in the order they were added and found by their key. An entry
	/// without a key is kept but cannot be found by key.
	/// </summary>
	public class CollectionIEntry<T> : KeyedCollection<IStrPtr, T> where T : IEntry
	{
		protected override IStrPtr GetKeyForItem(T item)
		{
			var withKey = item as IKey;
			return withKey != null ? withKey.Key : null;
		}
	}
}
