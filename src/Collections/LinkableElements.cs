using System.Collections.Generic;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Collections
{
    /// <summary>
    /// A list that handles ILinkableToEquipment operations
    /// </summary>
    public class LinkableElements : List<Elements.ILinkableToEquipment>
    {
        /// <summary>
        /// Links items to corresponding equipment. Handles an associated list of Links in Device
        /// </summary>
        /// <param name="equ">The equipment to link with</param>
        public void LinkWithEquipment(Equipment equ)
        {
            // Items are visited in list order, so equipment links are made in the same order the
            // elements were added.
            foreach (Elements.ILinkableToEquipment linkableItem in this)
            {
                // An item whose id is still 0 is skipped and stays unlinked, while the unlink pass
                // below visits every item whatever its id.
                if (linkableItem.Id == 0) continue;
                linkableItem.LinkWithEquipment(equ);
            }
        }

        /// <summary>
        /// Unlinks items from corresponding equipment. Handles an associated list of Links in Device
        /// </summary>
        /// <param name="removeInEquConfig">Whether to remove the links in the equipment configuration</param>
        public void UnlinkWithEquipment(bool removeInEquConfig)
        {
            foreach (Elements.ILinkableToEquipment linkableItem in this)
            {
                // Every item is passed the same flag, so either all links are also removed from
                // the equipment configuration or none are.
                linkableItem.UnLinkFromEquipment(removeInEquConfig);
            }
        }

       
        /// <summary>
        /// Enable or disable all elements contained in the LinkableElements
        /// </summary>
        /// <param name="disabled">True to disable, false to enable</param>
        public void SetDisabledForAllElements(bool disabled)
        {
            foreach (Elements.ILinkableToEquipment linkableItem in this)
            {
                // Only these five element types are switched; an item of any other type is left
                // untouched without an error. The checks run in this order, so a type matching
                // several of them is handled by the first match only.
                if(linkableItem is Elements.ElementDescription)
                {
                   (linkableItem as Elements.ElementDescription).Disabled = disabled;
                }
                else if (linkableItem is Elements.ElementData)
                {
                   (linkableItem as Elements.ElementData).Disabled = disabled;
                }
                else if (linkableItem is Elements.ElementAlarm)
                {
                  (linkableItem as Elements.ElementAlarm).Disabled = disabled;
                }
                else if (linkableItem is Elements.ElementConfig)
                {
                    (linkableItem as Elements.ElementConfig).Disabled = disabled;
                }
                else if (linkableItem is Elements.ElementControl)
                {
                    (linkableItem as Elements.ElementControl).Disabled = disabled;
                }
            }
        }

        /// <summary>
        /// Instatiate an ElementControl
        /// </summary>
        public Elements.ElementControl ElementControl(uint anid, IStrPtr aName, IStrPtr agroup, IStrPtr asubgroup,
            Elements.ElementControl.ControlFunction afunction, string ahelp, Entry.IEntry myGetArg)
        {
            // The new element is added to this list before it is returned, so the caller does not
            // add it again; doing so would make it appear twice in link and shift passes.
            Elements.ElementControl tp = new Elements.ElementControl(anid, aName, agroup, asubgroup, afunction, ahelp,
                                  myGetArg);
            Add(tp);
            return tp;
        }

        /// <summary>
        /// Instatiate an ElementData 
        /// </summary>
        protected Elements.ElementData ElemData(uint anid, IStrPtr aName, IStrPtr agroup, IStrPtr asubgroup,
            Elements.Unit aunit, Entry.IEntry idata, Elements.RecordMode recordActiveDef, string ahelp)
        {
            Elements.ElementData tp = new Elements.ElementData(anid, aName, agroup, asubgroup, aunit, idata, recordActiveDef,
                ahelp);
            Add(tp);
            return tp;
        }

        /// <summary>
        /// Instatiate an ElementAlarm
        /// </summary>
        protected Elements.ElementAlarm ElemAlarm(uint id, IStrPtr name, IStrPtr group, IStrPtr subgroup,
            Elements.SomeEnum.SeverityType severityType, Entry.EntryDelegates.ActivationRules tempMyActivationRules, string help)
        {
            Elements.ElementAlarm tp = new Elements.ElementAlarm(id, name, group, subgroup, severityType, tempMyActivationRules, help);
            Add(tp);
            return tp;
        }


        /// <summary>
        /// Matches on the group pointer itself with ==, so only items holding that exact group
        /// pointer are switched; items that are not ElementNameGroupSubgroup are skipped.
        /// </summary>
        public void SetDisableForMatchingGroup(IStrPtr groupName, bool disabled)
        {
            foreach (Elements.ILinkableToEquipment linkableItem in this)
            {
                // Unlike SetDisabledForAllElements, this reaches every ElementNameGroupSubgroup,
                // whatever its more specific type.
                var elementNameGroupSubgroup = linkableItem as Elements.ElementNameGroupSubgroup;
                if (elementNameGroupSubgroup != null && elementNameGroupSubgroup.GroupPtr == groupName)
                {
                    elementNameGroupSubgroup.Disabled = disabled;
                }
            }
        }
    }
}
