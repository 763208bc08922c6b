using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalmeMex.Inventory {

    public static class HelperInventory {

        /// <summary>
        /// The inventory's devices, copied under the lock the inventory adds and removes them under: a web
        /// request reading them while a device comes in would otherwise fail ("collection was modified").
        /// </summary>
        private static Features.Inventory.IDevice[] DevicesCopy(DeviceInventory devices) {
            lock (devices.Devices) {
                var copy = new Features.Inventory.IDevice[devices.Devices.Count];
                devices.Devices.CopyTo(copy, 0);
                return copy;
            }
        }

        public static StringBuilder GenerateTxtInfoForInventory(DeviceInventory devices) {

            var s=new StringBuilder();
            foreach (var idev in DevicesCopy(devices)) {
                // One line per device, as TypePrefix_Index followed by CRLF.
                s.Append(idev.Info.TypePrefix + "_" + idev.Info.Index);
                s.Append("\r\n");
            }
            return s;
        }

        public static StringBuilder GenerateTxtInfoForInventoryEntries(DeviceInventory devices) {

            var s = new StringBuilder();
            foreach (var idev in DevicesCopy(devices)) {


                // A copy taken under the entries' lock: a node or SNMP device adds entries to its map
                // under that lock while it comes in.
                var entries = idev.Entries;
                KeyValuePair<string, ZalmeMex.Entry.IEntry>[] copy;
                lock (entries) copy = entries.ToArray();
                foreach (var entry in copy) {
                    // The columns are fixed width at 10, 40 and 40 characters. PadRight never
                    // truncates, so longer values push the following columns right.
                    s.Append(idev.Info.Key.PadRight(10));
                    s.Append(entry.Key.PadRight(40));
                    s.Append(entry.Value.ValueString.PadRight(40));
                    s.Append("\r\n");
                }
            }
            return s;
        }
    }
}
