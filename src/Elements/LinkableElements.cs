using ZalmeMex.Equipments;
using System.Collections.Generic;

namespace ZalmeMex.Elements
{
    public class LinkableElements
    {
        public List<IElementNameGroupSubGroupWithDefault> ElementCollection;

        public void Add(IElementNameGroupSubGroupWithDefault element)
        {
            ElementCollection.Add(element);

        }

        public void LinkWithEquipment(Equipment equ)
        {
            foreach (var item in ElementCollection)
            {
                item.LinkWithEquipment(equ);
            }
        }

        public void UnlinkWithEquipment(Equipment equ)
        {
            foreach (var item in ElementCollection)
            {
                item.UnLinkFromEquipment(equ);
            }
        }



        public LinkableElements ()
        {
            ElementCollection = new List<IElementNameGroupSubGroupWithDefault>();

        }
    }
}
