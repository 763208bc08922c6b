using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Collections
{
    /// <summary>
    /// A collection of Linkable elements. An organization level above LinkableElements
    /// Implements a logical group name and sub-groupName such as (Input - I1) as well as operations
    /// on some or all elements of a lis 
    /// for example, a method to link a Command "running/stopped" with a variable named
    /// "status" in a Device instance
    /// </summary>
    public abstract class LinkableCollection : LinkableElements
    {
        /// <summary>
        /// These pointers are copied into every ElementNameGroupSubgroup already in the list
        /// whenever the matching property is set.
        /// </summary>
        private IStrPtr _group;
        private IStrPtr _subgroup;

        /// <summary>
        /// Group name of this list of linkable items
        /// </summary>
        public IStrPtr Group
        {
            get { return _group; }
            // Setting Group rewrites GroupPtr on every element already in the list, so a later
            // group change moves existing elements too; elements added after the set get Group
            // only through the shortcut methods below.
            protected set
            {
                _group = value;
                foreach (Elements.ILinkableToEquipment linkableItem in this)
                {
                    Elements.IElementNameGroupSubGroupWithDefault niceLinkableItem =
                        linkableItem as Elements.IElementNameGroupSubGroupWithDefault;
                    if (niceLinkableItem != null) niceLinkableItem.GroupPtr = _group;
                }
            }
        }

        /// <summary>
        /// Subgroup name of this list of linkable items
        /// </summary>
        public IStrPtr Subgroup
        {
            get { return _subgroup; }
            // Same rule as Group: existing elements get the new subgroup pointer immediately.
            protected set
            {
                _subgroup = value;
                foreach (Elements.ILinkableToEquipment linkableItem in this)
                {
                    var niceLinkableItem = linkableItem as Elements.IElementNameGroupSubGroupWithDefault;
                    if (niceLinkableItem != null) niceLinkableItem.SubgroupPtr = _subgroup;
                }
            }
        }

        /// <summary>
        /// The list is still empty at this point, so these sets only store the pointers; elements
        /// created later pick them up through the shortcuts.
        /// </summary>
        protected LinkableCollection(IStrPtr group, IStrPtr subgroup)
        {
            Group = group;
            Subgroup = subgroup;
        }
        #region "shortcut"

        /// <summary>
        /// Shortcut that stamps the element with this collection's current Group and Subgroup, so
        /// callers pass only id, name and data.
        /// </summary>
        protected Elements.ElementData ElemData(uint anid, IStrPtr aName, Elements.Unit aunit, Entry.IEntry idata,
          Elements.RecordMode recordActiveDef, string ahelp)
        {
            return ElemData(anid, aName, Group, Subgroup, aunit, idata, recordActiveDef, ahelp);
        }

        protected Elements.ElementControl ElementControl(uint anid, IStrPtr aName, Elements.ElementControl.ControlFunction afunction,
            string ahelp, Entry.IEntry myGetArg)
        {
            return ElementControl(anid, aName, Group, Subgroup, afunction, ahelp, myGetArg);
        }

        protected  Elements.ElementAlarm ElemAlarm(uint id, IStrPtr name,
           Elements.SomeEnum.SeverityType severityType, Entry.EntryDelegates.ActivationRules tempMyActivationRules, string help)
        {
            return ElemAlarm(id, name, Group, Subgroup, severityType,  tempMyActivationRules, help);
        }

        #endregion
    }
}
