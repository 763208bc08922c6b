using System.Collections.Generic;

namespace ZalmeMex.Equipments.Parts
{
    /// <summary>
    /// Tells whether a part added to the collection this one follows belongs to it.
    /// </summary>
    public delegate bool IsNewPartForMeFilter(Part part);

    /// <summary>
    /// Called on each part added to (added true) or removed from a collection.
    /// </summary>
    public delegate void PartsCollectionChanged(Part part, bool added);

    /// <summary>
    /// A set of parts with caches by kind kept by the subclass. A collection can follow another
    /// one (RegisterWithPartCollection): each part added there that passes its filter is added
    /// here, and each part removed there is removed here.
    /// </summary>
    public abstract class PartsCollection
    {
        protected object m_CacheListsOfPartTypes;
        private readonly List<Part> m_Parts = new List<Part>();
        private readonly IsNewPartForMeFilter m_Filter;
        private event PartsCollectionChanged m_Changed;

        protected PartsCollection(IsNewPartForMeFilter filter)
        {
            m_Filter = filter;
            InitializeCachesOfParts();
        }

        public void RegisterWithPartCollection(PartsCollectionChanged onChange)
        {
            m_Changed += onChange;
        }

        /// <summary>
        /// Follows the changes of the collection this one is registered with.
        /// </summary>
        protected void PartsCollectionChangedEvent(Part part, bool added)
        {
            if (added)
            {
                if (m_Filter == null || m_Filter(part))
                    AddPartOperation(part);
            }
            else
            {
                RemovePartOperation(part);
            }
        }

        public virtual void Add(Part newPart)
        {
            AddPartOperation(newPart);
        }

        public virtual void Remove(Part oldPart)
        {
            RemovePartOperation(oldPart);
        }

        protected abstract void InitializeCachesOfParts();

        protected abstract void InsertPartIntoCacheLists(Part newPart);

        protected abstract void RemovePartFromCacheLists(Part oldPart);

        protected virtual void AddPartOperation(Part part)
        {
            lock (m_Parts)
            {
                if (m_Parts.Contains(part))
                    return;
                m_Parts.Add(part);
                InsertPartIntoCacheLists(part);
            }
            RaiseChanged(part, true);
        }

        protected virtual void RemovePartOperation(Part part)
        {
            lock (m_Parts)
            {
                if (!m_Parts.Remove(part))
                    return;
                RemovePartFromCacheLists(part);
            }
            RaiseChanged(part, false);
        }

        protected void RaiseChanged(Part part, bool added)
        {
            PartsCollectionChanged changed = m_Changed;
            if (changed != null)
                changed(part, added);
        }

        public List<Part> PartsListCopy
        {
            get
            {
                lock (m_Parts)
                {
                    return new List<Part>(m_Parts);
                }
            }
        }

        public int Count
        {
            get
            {
                lock (m_Parts)
                {
                    return m_Parts.Count;
                }
            }
        }

        public List<Part> GetAll()
        {
            return PartsListCopy;
        }

        /// <summary>
        /// The lowest inventory index from 1 up that no part of the list has.
        /// </summary>
        public static uint GetAvailableUniqueIdInCollection(List<Part> parts)
        {
            HashSet<uint> used = new HashSet<uint>();
            foreach (Part part in parts)
                used.Add(part.Info.Index);
            uint id = 1;
            while (used.Contains(id))
                id++;
            return id;
        }
    }
}
