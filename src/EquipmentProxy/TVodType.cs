namespace ZalmeMex.EquipmentProxy
{
    /// <summary>
    /// The CANopen data types of the DC system object dictionary entries, given as the byte length
    /// a VodEntry takes for a value of that type.
    /// </summary>
    public static class TVodType
    {
        public const byte Unsigned8 = 1;

        public const byte Unsigned32 = 4;

        public const byte Real32 = 4;
    }
}
