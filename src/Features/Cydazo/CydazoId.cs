/*
 * Packs and unpacks the fields of a Cydazo extended CAN id: a fixed 5 from bit 24 up, an index in
 * bits 16-23, message type in bits 14-15, variant in bits 10-13 and data0 in bits 2-9.
 */
namespace ZalmeMex.Features.Cydazo
{
    public class CydazoId
    {
        public int Id;
        public CydazoId(uint id)
        {
            Id = (int) id;
        }

        /// <summary>
        /// A field wider than its slot spills into its neighbour, so callers keep msg below 4,
        /// msgVariant below 16 and data0 below 256.
        /// </summary>
        public static uint GetId(uint sysIndexRectId, uint msg, uint msgVariant, uint data0)
        {
            uint id = (5u << 24) + (sysIndexRectId << 16) + (msg << 14) + (msgVariant << 10) + (data0 << 2);
            return id;
        }

        public uint Data0 { get { return (uint)(Id >> 2) & 0xff; } }
        public uint CurrentId{ get { return (uint)(Id >> 16) & 0xff; } }
        public uint UintMsgType { get { return (uint)(Id >> 14) & 0x03; } }
        public uint UintMsgVariantType { get { return (uint)(Id >> 10) & 0x0f; } }
    }
}
