/*
 * Keeps a list of elements and passes equipment link and unlink calls on to each element in it.
 * The constructor creates the list empty, so Add and both link calls work on a new instance
 * without further setup.
 */
using ZalmeMex.Equipments;
using System.Collections.Generic;

namespace ZalmeMex.Elements
{
    public partial class LinkableElements
    {
        public List<IElementNameGroupSubGroupWithDefault> ElementCollection;

        public void Add(IElementNameGroupSubGroupWithDefault element)
        {
            ElementCollection.Add(element);

        }

        /// <summary>
        /// The equipment is recorded before the loop, so it is kept even when the collection is
        /// empty.
        /// </summary>
        public void LinkWithEquipment(Equipment equ)
        {
            _linkedEquipment = equ;
            foreach (var item in ElementCollection)
            {
                item.LinkWithEquipment(equ);
            }
        }

        /// <summary>
        /// Acts only on the equipment passed in, not on the one recorded by LinkWithEquipment.
        /// </summary>
        public void UnlinkWithEquipment(Equipment equ)
        {
            foreach (var item in ElementCollection)
            {
                item.UnLinkFromEquipment(equ);
            }
        }



        /// <summary>
        /// The equipment the elements were last linked with (UnlinkWithEquipment(bool) takes them out of it).
        /// </summary>
        private Equipment _linkedEquipment;

        public LinkableElements ()
        {
            ElementCollection = new List<IElementNameGroupSubGroupWithDefault>();

        }
    }
}
