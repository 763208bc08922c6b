using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace ZalmeMex.Elements
{
	/// <summary>
	/// Elements of one table of an equipment, in the order they were added and found by their id.
	/// The cached copies are rebuilt after each change, so readers can walk them while the table
	/// changes.
	/// </summary>
	public partial class CollectionOfElements<T> : KeyedCollection<uint, T> where T : IElementId
	{
		private readonly object _lock = new object ();
		private T[] _itemsCopy;
		private uint[] _keysCopy;

		protected override uint GetKeyForItem (T item)
		{
			return item.Id;
		}

		public T GetByKeyNullIfNotFound (uint id)
		{
			T item;
			if (Dictionary != null) {
				if (Dictionary.TryGetValue (id, out item))
					return item;
				return default(T);
			}
			foreach (T t in Items) {
				if (t.Id == id)
					return t;
			}
			return default(T);
		}

		/// <summary>
		/// Adds the element, or puts it in place of the element of the same id.
		/// </summary>
		public void AddOrReplace (T elem)
		{
			if (Contains (elem.Id)) {
				int index = IndexOf (this [elem.Id]);
				SetItem (index, elem);
			} else {
				Add (elem);
			}
		}

		public bool RemoveIfExist (T elem)
		{
			return Contains (elem.Id) && Remove (elem.Id);
		}

		public bool RemoveIfExist (uint id)
		{
			return Contains (id) && Remove (id);
		}

		/// <summary>
		/// The elements in the order they were added (the list the collection keeps).
		/// </summary>
		public List<T> List {
			get { return (List<T>)Items; }
		}

		/// <summary>
		/// The groups of the elements, each once, in the order they first appear.
		/// </summary>
		public List<string> Groups {
			get {
				var groups = new List<string> ();
				foreach (T t in Items) {
					var withGroup = t as IElementNameGroupSubGroup;
					if (withGroup != null && !groups.Contains (withGroup.Group))
						groups.Add (withGroup.Group);
				}
				return groups;
			}
		}

		/// <summary>
		/// Removes the n elements added first (all of them when there are fewer).
		/// </summary>
		public void RemoveNFirst (int n)
		{
			for (int i = 0; i < n && Count > 0; i++)
				RemoveAt (0);
		}

		public List<uint> ListOfKeys {
			get {
				var keys = new List<uint> (Count);
				foreach (T t in Items)
					keys.Add (t.Id);
				return keys;
			}
		}

		public uint[] ListOfKeysCached {
			get {
				lock (_lock) {
					if (_keysCopy == null)
						_keysCopy = ListOfKeys.ToArray ();
					return _keysCopy;
				}
			}
		}

		public T[] ItemsCopyCached {
			get {
				lock (_lock) {
					if (_itemsCopy == null) {
						_itemsCopy = new T[Count];
						Items.CopyTo (_itemsCopy, 0);
					}
					return _itemsCopy;
				}
			}
		}

		private void Changed ()
		{
			lock (_lock) {
				_itemsCopy = null;
				_keysCopy = null;
			}
		}

		protected override void InsertItem (int index, T item)
		{
			base.InsertItem (index, item);
			Changed ();
		}

		protected override void SetItem (int index, T item)
		{
			base.SetItem (index, item);
			Changed ();
		}

		protected override void RemoveItem (int index)
		{
			base.RemoveItem (index);
			Changed ();
		}

		protected override void ClearItems ()
		{
			base.ClearItems ();
			Changed ();
		}
	}
}
