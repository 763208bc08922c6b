/*
 * Keeps an ordered list of slots addressed by place numbers starting at 1. It can put an ISlotable
 * item in a slot, empty a slot, and sort the slots by each one's Index.
 */
using System;
using System.Collections.Generic;

namespace ZalmeMex.Inventory.Physical
{
    public class SlotCollection
    {
        #region Fields

        private List<Slot> m_Slots;

        #endregion

        #region CTORs

        public SlotCollection(int slotCount)
            : this()
        {
            // Slots get Index 0 to slotCount-1, so the slot at 1-based place n has Index n-1.
            for (int i = 0; i < slotCount; i++)
            {
                m_Slots.Add(new Slot(i));
            }
        }

        public SlotCollection() 
        {
            m_Slots = new List<Slot>();
        }

        #endregion

        #region Public Functions

        public void SortOnIndex()
        {
            m_Slots.Sort(SlotComparer);
        }

        public void MapISlottableObjectToIndex(ISlotable slottable, uint index)
        {
            // Index 3 writes m_Slots[2]; an index above Count returns without change.
            if (index > m_Slots.Count) return;

            m_Slots[(int)index - 1].SlottedItem = slottable;
        }

        public int Count
        {
            get { return m_Slots.Count; }
        }

        /// <summary>
        /// The slot at a place counted from 1, as MapISlottableObjectToIndex counts them.
        /// </summary>
        public Slot this[int index]
        {
            get { return m_Slots[index - 1]; }
        }

        public void ClearSlotAtIndex(uint index)
        {
            // Uses the same 1-based place as the indexer: 1 empties m_Slots[0].
            m_Slots[(int)index - 1].SetEmpty();
        }

        #endregion

        #region Private Functions

        private static int SlotComparer(Slot left, Slot right)
        {
            // A null entry makes sorting throw ApplicationException.
            if (left == null || right == null)
                throw new ApplicationException("Incorrect Chassis comparison in ChassisCollection.");
            return left.Index.CompareTo(right.Index);
        }

        #endregion
    }
}
