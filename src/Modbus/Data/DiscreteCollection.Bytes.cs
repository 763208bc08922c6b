/*
 * Builds a discrete collection from bools or from packed bytes, which ToBits unpacks before the
 * bool list constructor takes them.
 */
using System.Collections;
using System.Collections.Generic;

namespace ZalmeMex.Modbus.Data
{
    public partial class DiscreteCollection
    {
        public DiscreteCollection(IList<bool> bits) : base(bits)
        {
        }

        /// <summary>
        /// Unpacks every bit of the bytes, bit 0 of byte 0 first.
        /// </summary>
        public DiscreteCollection(params byte[] bytes) : this((IList<bool>)ToBits(bytes))
        {
        }

        private static bool[] ToBits(byte[] bytes)
        {
            // BitArray gives eight bits per byte, so 0x05 yields true, false, true, then five
            // false.
            var bits = new BitArray(bytes);
            var result = new bool[bits.Count];
            bits.CopyTo(result, 0);
            return result;
        }
    }
}
