using System;

namespace ZalmeMex.Inventory.Physical

{
    /// <summary>
    /// Describes one chassis by its kind plus three unsigned numbers (Index, Id, ParentId), each of
    /// which starts at zero unless set.
    /// </summary>
    public class ChassisInformation
    {
        public enum ChassisType
        {   Rack,
            Shelf,   
            General,
        };
        /// <summary>
        /// Shared by every instance and assigned by the static constructor; being public and
        /// writable, any code can change it later.
        /// </summary>
        public static string Prefix;
        private ChassisType m_ChassisType;
        private UInt32 m_ParentId;
        private UInt32 m_Index;
        private UInt32 m_Id;
        /// <summary>
        /// Returns the enum member's name, so a Shelf chassis yields "Shelf".
        /// </summary>
        public string StrType { get { return m_ChassisType.ToString(); } }
        public UInt32 ParentId
        {
            get { return m_ParentId; }
            set { m_ParentId = value; }
        }
        public UInt32 Index
        {
            get { return m_Index; }
            set { m_Index = value; }
        }
        public UInt32 Id
        {
            get { return m_Id; }
            set { m_Id = value; }
        }
        /// <summary>
        /// Index, Id and ParentId keep their default of zero.
        /// </summary>
        public ChassisInformation(ChassisType type)
        {
            m_ChassisType = type;
        }
        public ChassisInformation(ChassisType type, UInt32 index, UInt32 id, UInt32 parentId)
        {
            ParentId = parentId;
            Index = index;
            Id = id;
            m_ChassisType = type;
        }
        /// <summary>
        /// The argument is stored in Index, not Id, so Rack(3) yields Index 3, Id 0, ParentId 0;
        /// Shelf and General behave the same way.
        /// </summary>
        public static ChassisInformation Rack(UInt32 id)
        {
            return new ChassisInformation(ChassisType.Rack) { Index = id };
        }
        public static ChassisInformation Shelf(UInt32 id)
        {
            return new ChassisInformation(ChassisType.Shelf) { Index = id };
        }
        public static ChassisInformation General(UInt32 id)
        {
            return new ChassisInformation(ChassisType.General) { Index = id };
        }
        /// <summary>
        /// Runs once, before the class is first used.
        /// </summary>
        static ChassisInformation()
        {
            Prefix = "Chassis";
        }

    }
}
