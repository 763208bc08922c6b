/*
 * Groups elements that can be linked to a piece of equipment. A plain list links or unlinks all of
 * them. A collection adds a shared group and subgroup, pushed to each element that carries them.
 * The abstract last level fills itself through InitWithoutIdShifts, then adds start ids to the
 * elements' local ids. The expected order is InitAndGetCollection first, which clears, fills,
 * shifts and registers the collection, then LinkWithEquipment.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Strings;
using ZalmeMex.Registration;

namespace ZalmeMex.EquLinkables
{
    public class LinkableElements : List<ILinkableToEquipment>
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LinkWithEquipment(Equipment equ)
        {
            foreach (ILinkableToEquipment toLink in this)
            {
                // Elements with id 0 are skipped when linking, but UnlinkWithEquipment below calls
                // every element regardless of id.
                if (toLink.Id != 0)
                    toLink.LinkWithEquipment(equ);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnlinkWithEquipment(bool removeInEquConfig)
        {
            foreach (ILinkableToEquipment toUnLink in this)
            {
                toUnLink.UnLinkFromEquipment(removeInEquConfig);
            }
        }
    }


    public abstract class LinkableCollection : LinkableElements
    {
        private IStrPtr _group, _subgroup;

        public IStrPtr Group
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _group; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Only elements already in the list receive the new pointer; elements added later
                // are not updated by this setter.
                _group = value;
                foreach (ILinkableToEquipment elt in this)
                {
                    ElementNameGroupSubgroup ngs = elt as ElementNameGroupSubgroup;
                    if (ngs != null)
                        ngs.GroupPtr = _group;
                }
            }
        }

        public IStrPtr Subgroup
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _subgroup; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _subgroup = value;
                foreach (ILinkableToEquipment elt in this)
                {
                    ElementNameGroupSubgroup ngs = elt as ElementNameGroupSubgroup;
                    if (ngs != null)
                        ngs.SubgroupPtr = _subgroup;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected LinkableCollection(IStrPtr group, IStrPtr subgroup)
        {
            // At construction the list is still empty, so these setters store the pointers without
            // touching any element.
            Group = group;
            Subgroup = subgroup;
        }
    }


    public abstract class LinkableCollectionWithSameStartId : LinkableCollection
    {
        public abstract void InitWithoutIdShifts();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableElements InitAndGetCollection(List<LinkableElements> collOwner, uint startId)
        {
            // Clear runs before refilling, so a second call neither keeps the earlier elements nor
            // shifts them twice.
            Clear();
            InitWithoutIdShifts();
            // Example: local ids 0, 1 and 2 with a startId of 100 become 100, 101 and 102.
            ShiftIds(startId);
            if (collOwner != null)
                collOwner.Add(this);
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableElements InitAndGetCollection(List<LinkableElements> collOwner, uint startData, uint startConfig, uint startIdAlarm)
        {
            Clear();
            InitWithoutIdShifts();
            ShiftIds(startData, startConfig, startIdAlarm);
            if (collOwner != null)
                collOwner.Add(this);
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected LinkableCollectionWithSameStartId(IStrPtr group, IStrPtr subgroup)
            : base(group, subgroup)
        {
            Group = group; 
            Subgroup = subgroup;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShiftIds(uint commonStartId)
        {
            foreach (ILinkableToEquipment llte in this)
            { llte.Id += commonStartId; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShiftIds(uint startData, uint startConfig, uint startAlarm)
        {
            foreach (ILinkableToEquipment llte in this)
            {
                // Each kind gets its own offset, checked alarm first, then data, then config. An
                // element of none of these kinds keeps its local id.
                if (llte is ElementAlarm) { llte.Id += startAlarm; }
                else if (llte is ElementData) { llte.Id += startData; }
                else if (llte is ElementConfig) { llte.Id += startConfig; }
            }
        }
    }
}
