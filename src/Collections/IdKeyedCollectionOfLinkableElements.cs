/*
 * Adds an element by Id, or replaces the one stored under that Id after first unlinking it from
 * its equipment, passing false to that unlink.
 */
using ZalmeMex.Elements;


namespace ZalmeMex.Collections
{
    public class IdKeyedCollectionOfLinkableElements<T> : IdKeyedCollectionOfElements<T> where T : IElementNameGroupSubGroupWithDefault, ILinkableToEquipment
    {
        public void AddOrReplaceWithUnlink(T elem)
        {
            if (Contains(elem.Id))
            {
                var oldElem = this[elem.Id];
                oldElem.UnLinkFromEquipment(false);
            }
            AddOrReplace(elem);
        }
    }
}
