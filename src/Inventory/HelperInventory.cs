using System;
using System.Text;

namespace ZalmeMex.Inventory {

    public static class HelperInventory {

        public static StringBuilder GenerateTxtInfoForInventory(DeviceInventory devices) {

            var s=new StringBuilder();
            foreach (var idev in devices.Devices) {
                // One line per device, as TypePrefix_Index followed by CRLF.
                s.Append(idev.Info.TypePrefix + "_" + idev.Info.Index);
                s.Append("\r\n");
            }
            return s;
        }

        public static StringBuilder GenerateTxtInfoForInventoryEntries(DeviceInventory devices) {

            var s = new StringBuilder();
            foreach (var idev in devices.Devices) {


                foreach (var entry in idev.Entries) {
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
