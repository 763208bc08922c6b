using System.Collections.Generic;
using ZalmeMex.Elements;

namespace ZalmeMex.Collections
{
    /// <summary>
    /// Linkable Elements that have the same starting id and differ with the subgroup and group
    /// </summary>
    public abstract class LinkableCollectionWithSameStartId : LinkableCollection
    {
        /// <summary>
        /// The big work of the informational, configuration and command
        /// </summary>
        protected abstract void InitWithoutIdShifts();

        /// <summary>
        /// Clear comes first so that calling this again rebuilds the list instead of appending
        /// duplicates and shifting old ids twice.
        /// </summary>
        public LinkableElements InitAndGetCollection(List<LinkableElements> collOwner, uint startId)
        {
            Clear();
            InitWithoutIdShifts();
            // Must run after init: the ids are created relative to 0 and become startId + offset,
            // e.g. start 100 gives 100, 101, 102.
            ShiftIds(startId);
            if (collOwner != null)
            {
                // A null owner is allowed; the collection is then built but not registered
                // anywhere.
                collOwner.Add(this);
            }
            return this;
        }

        protected LinkableCollectionWithSameStartId(Features.Strings.IStrPtr group, Features.Strings.IStrPtr subgroup)
            : base(group, subgroup)
        {
            Group = group;
            Subgroup = subgroup;
        }

        /// <summary>
        /// For a collection that gives its group and subgroup later (LinkableSynenoMgr declares no
        /// constructor of its own): both stay null until set.
        /// </summary>
        protected LinkableCollectionWithSameStartId()
            : base(null, null)
        {
        }

        private void ShiftIds(uint commonStartId)
        {
            foreach (Elements.ILinkableToEquipment linkableItem in this)
            {
                // Uses uint arithmetic, so ids only grow; calling this twice on the same items
                // would shift them twice.
                linkableItem.Id += commonStartId;
            }
        }
    }
}
