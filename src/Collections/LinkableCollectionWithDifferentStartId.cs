/*
 * Builds a subcollection of linkable elements whose ids start at caller-chosen offsets.
 * InitAndGetCollection runs in a fixed order: Clear, then the subclass's InitWithoutIdShifts, then
 * ShiftIds, then registration in the owner list when one is given. Because it clears first, a
 * second call shifts fresh default ids rather than already shifted ones, though it adds this
 * collection to the owner list again.
 */
using System.Collections.Generic;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Collections
{
    public abstract class LinkableCollectionWithDifferentStartId : LinkableCollection
    {
        protected abstract void InitWithoutIdShifts();

        /// <summary>
        /// Add a collection to an equipment. Shift ids to given offsets.
        /// </summary>
        public LinkableElements InitAndGetCollection(List<LinkableElements> collOwner,
                                                   uint startDesc, uint startAl, uint startData,
                                                   uint startConf, uint startControl)
        {
            // Make sure this subcollection is empty
            Clear();

            // Initialize elements (with default ids)
            InitWithoutIdShifts();

            // Shift ids
            ShiftIds(startDesc, startAl, startData, startConf, startControl);

            // Register this collection in the owner list.
            collOwner?.Add(this);

            return this;
        }

        protected LinkableCollectionWithDifferentStartId(IStrPtr group, IStrPtr subgroup) : base(group, subgroup)
        {
            Group = group;
            Subgroup = subgroup;
        }

        private void ShiftIds(uint startDesc, uint startAl, uint startData, uint startConf, uint startControl)
        {
            foreach (ILinkableToEquipment elem in this)
            {
                // Each element is shifted by the offset for its type, the first matching branch
                // winning; a description with default id 3 and startDesc 1000 ends at 1003, and
                // elements of none of these types keep their ids.
                if (elem is ElementDescription)
                {
                    elem.Id += startDesc;
                }
                else if (elem is ElementAlarm)
                {
                    elem.Id += startAl;
                }
                else if (elem is ElementData)
                {
                    elem.Id += startData;
                }
                else if (elem is ElementConfig)
                {
                    elem.Id += startConf;
                }
                else if (elem is ElementControl)
                {
                    elem.Id += startControl;
                }
            }
        }

        public LinkableCollection GetCollection()
        {
            return this;
        }

    }
}
