/*
 * Writes a Modbus device's debug text: first each register table's own dump followed by a line
 * break, then one line per entry with its key before the entry's text.
 */
using System.Collections.Generic;
using System.Text;

namespace ZalmeMex.Features.ModbusMaster
{
    /// <summary>
    /// The debug page of a Modbus device: its tables with their registers, then its entries.
    /// </summary>
    public static class ModbusDebugHelper
    {
        public static void AppendDebugInfo(StringBuilder strb, Dictionary<uint, ModbusUShortRegEntry> allEntries, List<ModbusTable> registerTables)
        {
            // Either collection may be null; that part of the text is then skipped.
            if (registerTables != null)
            {
                foreach (ModbusTable table in registerTables)
                {
                    table.AppendDebug(strb);
                    strb.Append("\r\n");
                }
            }
            if (allEntries != null)
            {
                foreach (KeyValuePair<uint, ModbusUShortRegEntry> entry in allEntries)
                {
                    // The key is zero-padded to five digits, so 12 becomes 00012, then padded to
                    // eight columns so the values line up.
                    strb.Append(entry.Key.ToString("00000").PadRight(8) + entry.Value.GetString + "\r\n");
                }
            }
        }
    }
}
