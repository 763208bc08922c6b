using System.Collections.ObjectModel;


namespace ZalmeMex.Collections
{
    /// <summary>
    /// Collection with array cache - thread safe .
    /// </summary>
    public class CachedCollection<T> : Collection<T>
    {
        /// <summary>
        /// Snapshot handed out to callers; it is replaced, never modified, so arrays already
        /// returned keep their old content.
        /// </summary>
        private T[] _cachedArray;
        /// <summary>
        /// Set by every mutation and by the constructor so the first read builds the array.
        /// </summary>
        private bool _needUpdate;

        /// <summary>
        /// Gets the array snapshot of the collection.
        /// This array may not be up-to-date.
        /// In that case you should call UpdateArray() first to make sure it reflects current content.
        /// </summary>
        /// <value>The array snapshot</value>
        public T[] CachedArray
        {
            get
            {
                // Checked outside the lock, so a read racing a mutation may return the previous
                // snapshot.
                if (_needUpdate)
                {
                    lock (this)
                    {
                        _cachedArray = new T[Items.Count];
                        Items.CopyTo(_cachedArray, 0);
                        _needUpdate = false;
                    }
                }
                return _cachedArray;
            }
        }

        protected override void InsertItem(int index, T item)
        {

            lock (this)
            {
                base.InsertItem(index, item);
                _needUpdate = true;
            }
        }

        protected override void RemoveItem(int index)
        {
            lock (this)
            {
                base.RemoveItem(index);
                _needUpdate = true;
            }
        }

        protected override void ClearItems()
        {
            lock (this)
            {
                // Flag set before clearing while the lock is held; the order does not matter to
                // readers, which take the same lock to rebuild.
                _needUpdate = true;
                base.ClearItems();
            }
        }

        protected override void SetItem(int index, T item)
        {
            lock (this)
            {
                _needUpdate = true;
                base.SetItem(index, item);
            }
        }

        /// <summary>
        /// Starts dirty so CachedArray never returns null, even for an empty collection.
        /// </summary>
        public CachedCollection()
        {
            _needUpdate = true;
        }
    }
}
