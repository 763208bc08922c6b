/*
 * Gives a filtered view over a larger parts collection: it registers its change handler with the
 * superset and sends Add and Remove on to the superset. It keeps its own caches, first by
 * PartInformation and then by part id. Parts handled through its add and remove hooks get their
 * IsLinkedToSubCollectionInEquipment flag set or cleared. GetLogicalIdForPart picks the lowest
 * free id within one part type.
 */
using System.Collections.Generic;

namespace ZalmeMex.Equipments.Parts
{
    public class PartsCollectionEquipment : PartsCollection
    {
        private PartsCollection m_SuperSet;

        public PartsCollectionEquipment(PartsCollection superSet, IsNewPartForMeFilter filter) : base(filter)
        {
            m_SuperSet = superSet;
            superSet.RegisterWithPartCollection(PartsCollectionChangedEvent);
        }

        public override void Add(Part newPart)
        {
            // Does not touch this view's caches; the part goes to the superset.
            m_SuperSet.Add(newPart);
        }

        public override void Remove(Part oldPart)
        {
            m_SuperSet.Remove(oldPart);
        }

        // myCache Section
        private Dictionary<PartInformation, Dictionary<uint, Part>> m_MyCacheList
        {
            // Reinterprets the base-class field with "as", so this gives null if the base holds
            // another type.
            get { return m_CacheListsOfPartTypes as Dictionary<PartInformation, Dictionary<uint, Part>>; }
            set { m_CacheListsOfPartTypes = value; }
        }

        public Dictionary<uint, Part> GetCacheListOfPart(Part part)
        {
            // Throws KeyNotFoundException if the part's PartInfo is not among
            // PartInformation.ListOfInfo.
            return ((Dictionary<PartInformation, Dictionary<uint, Part>>)m_CacheListsOfPartTypes)[part.PartInfo];
        }

        protected override void InitializeCachesOfParts()
        {
            // One empty dictionary per known part type, so cache lookups for any listed type
            // succeed.
            m_MyCacheList = new Dictionary<PartInformation, Dictionary<uint, Part>>();
            foreach (var partInformation in PartInformation.ListOfInfo)
            {
                m_MyCacheList.Add(partInformation, new Dictionary<uint, Part>());
            }
        }

        protected override void InsertPartIntoCacheLists(Part newPart)
        {
            // Dictionary.Add throws ArgumentException if this type already holds the same id.
            m_MyCacheList[newPart.PartInfo].Add(newPart.Id, newPart);
        }

        protected override void RemovePartFromCacheLists(Part oldPart)
        {
            m_MyCacheList[oldPart.PartInfo].Remove(oldPart.Id);
        }

        protected override void AddPartOperation(Part part)
        {
            part.IsLinkedToSubCollectionInEquipment = (true);
            base.AddPartOperation(part);
        }

        protected override void RemovePartOperation(Part part)
        {
            part.IsLinkedToSubCollectionInEquipment = (false);
            base.RemovePartOperation(part);
        }

        public Dictionary<uint, Part> Shunts
        {
            get { return m_MyCacheList[PartInformation.InfoShunt]; }
        }

        public Dictionary<uint, Part> Lvds
        {
            get { return m_MyCacheList[PartInformation.InfoLvd]; }
        }

        public void RemoveAll()
        {
            // Each part is removed through the superset, not only from this view.
            var myParts = PartsListCopy;
            foreach (var part in myParts)
            {
                Remove(part);
            }
        }

        /// <summary>
        /// Scans ids from 1 within the part's type: with ids 1 and 2 present it returns 3, but if
        /// id 2 maps to null it returns 2.
        /// </summary>
        public uint GetLogicalIdForPart(Part newPart)
        {
            var cache = GetCacheListOfPart(newPart);
            uint id = 1;
            for (; id < uint.MaxValue; id++)
            {
                if(cache.ContainsKey(id) == false)
                {
                    break;
                }
                if(cache[id] == null) // resuse of an id with no more parts is allowed
                {
                    return id;
                }
            }
            return id;
        }
    }
}
