using System.Collections.Generic;

namespace ZalmeMex.Equipments.Parts
{
    /// <summary>
    /// Every part of the controller (CompasGlobals.Parts), by inventory index; the collection of
    /// each equipment follows it and keeps the parts whose parent is that equipment.
    /// </summary>
    public class PartsCollectionGlobal : PartsCollection
    {
        public PartsCollectionGlobal() : base(null)
        {
        }

        private Dictionary<uint, Part> m_PartsByIndex
        {
            get { return m_CacheListsOfPartTypes as Dictionary<uint, Part>; }
        }

        protected override void InitializeCachesOfParts()
        {
            m_CacheListsOfPartTypes = new Dictionary<uint, Part>();
        }

        protected override void InsertPartIntoCacheLists(Part newPart)
        {
            m_PartsByIndex[newPart.Info.Index] = newPart;
        }

        protected override void RemovePartFromCacheLists(Part oldPart)
        {
            m_PartsByIndex.Remove(oldPart.Info.Index);
        }

        public Part GetByIndex(uint index)
        {
            Part part;
            return m_PartsByIndex.TryGetValue(index, out part) ? part : null;
        }

        public void AddNewPartToInventory(Part part)
        {
            Add(part);
        }

        /// <summary>
        /// The part gets the equipment as parent, so that the equipment's collection takes it.
        /// </summary>
        public void AddNewPartToInventory(Part part, Equipment equipment)
        {
            part.ParentIndex = equipment.Info.Index;
            Add(part);
        }

        /// <summary>
        /// Offers again each part that no equipment took (its equipment may have been made after
        /// the part) to the equipments' collections.
        /// </summary>
        public void ManageUnlinkedParts()
        {
            foreach (Part part in PartsListCopy)
            {
                if (!part.IsLinkedToSubCollectionInEquipment)
                    RaiseChanged(part, true);
            }
        }
    }
}
