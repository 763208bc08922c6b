namespace ZalmeMex.Inventory.Physical
{
    /// <summary>
    /// A rack or a shelf; its slots, when it has any, hold the items placed in it.
    /// </summary>
    public class Chassis
    {
        public readonly ChassisInformation Info;
        public SlotCollection Slots;

        /// <summary>
        /// The chassis' number, written as "Id" in devices.xml (ChassisInformation.Index).
        /// </summary>
        public uint Id
        {
            get { return Info.Index; }
        }

        public uint ParentId
        {
            get { return Info.ParentId; }
            set { Info.ParentId = value; }
        }

        public Chassis(ChassisInformation info)
        {
            Info = info;
        }

        public Chassis(ChassisInformation info, int slotCount)
            : this(info)
        {
            Slots = new SlotCollection(slotCount);
        }
    }
}
