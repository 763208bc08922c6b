namespace ZalmeMex.Can
{
    /// <summary>
    /// Transmit buffer of the CAN driver that each send queue of PhysicalCANChannel uses, passed as
    /// bufId to ICanDriverPhy.SendCanMsg(s).
    /// </summary>
    public static class CanDriverMsgIndex
    {
        public const byte FIFO_PRIO = 1;
        public const byte FIFO_MEDIUM = 2;
        public const byte FIFO_LOW = 3;
    }
}
