/*
 * Builds a register collection from words, or from message bytes that
 * ModbusUtility.NetworkBytesToHostUInt16 turns into words first.
 */
using System.Collections.Generic;
using ZalmeMex.Modbus.Utility;

namespace ZalmeMex.Modbus.Data
{
    public partial class RegisterCollection
    {
        public RegisterCollection(IList<ushort> registers) : base(registers)
        {
        }

        /// <summary>
        /// Reads big-endian words from the bytes.
        /// </summary>
        public RegisterCollection(byte[] bytes) : this((IList<ushort>)ModbusUtility.NetworkBytesToHostUInt16(bytes))
        {
        }
    }
}
