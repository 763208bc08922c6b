namespace ZalmeMex.Inventory.Physical
{
    /// <summary>
    /// What can be placed in a slot of a chassis.
    /// </summary>
    public interface ISlotable
    {
        uint Id { get; }
    }

    /// <summary>
    /// One place of a chassis, empty or holding one item.
    /// </summary>
    public class Slot
    {
        public readonly int Index;
        public ISlotable SlottedItem;

        public Slot(int index)
        {
            Index = index;
        }

        /// <summary>
        /// The id of the item in the slot, 0 when it is empty.
        /// </summary>
        public uint SlottedItemId
        {
            get { return SlottedItem == null ? 0 : SlottedItem.Id; }
        }

        public void SetEmpty()
        {
            SlottedItem = null;
        }
    }
}
