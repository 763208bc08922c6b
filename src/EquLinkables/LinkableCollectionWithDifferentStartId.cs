/*
 * Base for element collections whose element ids are first numbered locally and then offset by a
 * separate start value for each element kind. A subclass builds its elements in
 * InitWithoutIdShifts. InitAndGetCollection clears the collection, calls that method, applies the
 * offsets and registers the collection with its owner list.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZalmeMex.Elements;
using ZalmeMex.Strings;

namespace ZalmeMex.EquLinkables
{
    /// <summary>
    /// Cette classe fait l'assemblage entre une liste d'élément linkables. Elle correspond à un regroupement "Group" et "Subgroup"
    /// nécessaire dans la plupart des cas.
    /// </summary>
    public abstract class LinkableCollectionWithDifferentStartId : LinkableCollection
    {
        protected abstract void InitWithoutIdShifts();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableElements InitAndGetCollection(List<LinkableElements> collOwner, uint startDesc,
            uint startAl, uint startData, uint startConf, uint startControl, uint startCustomize)
        {
            // Clearing first means a repeated call rebuilds the elements instead of shifting
            // already-shifted ids a second time. The owner list still gets this collection added
            // on every call.
            Clear();
            InitWithoutIdShifts();
            ShiftIds(startDesc, startAl, startData, startConf, startControl, startCustomize);
            collOwner.Add(this);
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected LinkableCollectionWithDifferentStartId(IStrPtr group, IStrPtr subgroup) : base(group, subgroup)
        {
            Group = group;
            Subgroup = subgroup;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShiftIds(uint startDesc, uint startAl, uint startData, uint startConf, uint startControl, uint startCustomize)
        {
            // Set different ids between each item type.
            foreach (ILinkableToEquipment elem in this)
            {
                // The checks run in this order and the first match wins. An element of none of
                // these kinds keeps its local id. Example: an ElementData created with index 0 and
                // startData 200 ends with id 200.
                if (elem is ElementDescription)
                { elem.Id += startDesc; }
                else if (elem is ElementAlarm)
                { elem.Id += startAl; }
                else if (elem is ElementData)
                { elem.Id += startData; }
                else if (elem is ElementConfig)
                { elem.Id += startConf; }
                else if (elem is ElementControl)
                { elem.Id += startControl; }
                else if (elem is ElementCustomize)
                { elem.Id += startCustomize; }
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public LinkableCollection GetCollection() { return this; }

    }
}
