/*
 * Exposes a CANopen node's identification data as object dictionary entries at index 0x2010 and
 * fills them with emulated values built from text. InitOnNode must run first, because it creates
 * every entry that the Emulate methods later write to; calling an Emulate method before it throws
 * a NullReferenceException. Each Emulate method pads a string into a fixed char buffer, packs it
 * four characters at a time with Convert4Chars, and passes each packed value to EmulValue on
 * consecutive entries. EmulateInfo chains these to set the software code, hardware code, product
 * name, manufacturing date and the MfgWb entry in one call.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Models;

namespace ZalmeMex.CanOpen.Nodes
{
    public class ObjDictStdIxdefenEntry
    {
        /// <summary>
        /// Every field stays null until InitOnNode assigns it; the Emulate methods never write the
        /// revision and MfgID entries.
        /// </summary>
        public OdEntUInt OdHw12Nc0,
                          OdHw12Nc1,
                          OdHw12Nc2,
                          OdHw12Nc3,
                          OdHwRev,
                          OdSw12Nc0,
                          OdSw12Nc1,
                          OdSw12Nc2,
                          OdSw12Nc3,
                          OdSwRev,
                          OdMfgID0,
                          OdMfgID1,
                          OdMfgID2,
                          OdMfgID3,
                          OdMfgWb,
                          OdMfgDate0,
                          OdMfgDate1,
                          OdProductname0,
                          OdProductname1,
                          OdProductname2,
                          OdProductname3,
                          OdProductname4,
                          OdProductname5,
                          OdProductname6,
                          OdProductname7;
        /// <summary>
        /// Rebinds all fields to the given node, so calling it again replaces the previous entries
        /// rather than adding to them.
        /// </summary>
        public void InitOnNode(CanOpenNode node)
        {
           
            // The decimal 8208 used on the following lines is the same index as 0x2010, so all
            // entries share one index, with subindices running from 1 through 0x19.
            OdHw12Nc0 = new OdEntUInt(node, "", 0x2010, 1, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdHw12Nc1 = new OdEntUInt(node, "", 8208, 2, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdHw12Nc2 = new OdEntUInt(node, "", 8208, 3, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdHw12Nc3 = new OdEntUInt(node, "", 8208, 4, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            // The two revision entries pass 1 as the fourth argument where every other entry
            // passes 4.
            OdHwRev = new OdEntUInt(node, "", 8208, 5, 1, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdSw12Nc0 = new OdEntUInt(node, "", 8208, 6, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdSw12Nc1 = new OdEntUInt(node, "", 8208, 7, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdSw12Nc2 = new OdEntUInt(node, "", 8208, 8, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdSw12Nc3 = new OdEntUInt(node, "", 8208, 9, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdSwRev = new OdEntUInt(node, "", 8208, 10, 1, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdMfgID0 = new OdEntUInt(node, "", 8208, 11, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdMfgID1 = new OdEntUInt(node, "", 8208, 12, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdMfgID2 = new OdEntUInt(node, "", 8208, 13, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdMfgID3 = new OdEntUInt(node, "", 8208, 14, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdMfgWb = new OdEntUInt(node, "", 8208, 15, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);

            OdMfgDate0 = new OdEntUInt(node, "", 0x2010, 0x10, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdMfgDate1 = new OdEntUInt(node, "", 0x2010, 0x11, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdProductname0 = new OdEntUInt(node, "", 0x2010, 0x12, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdProductname1 = new OdEntUInt(node, "", 0x2010, 0x13, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            // The decimal 20 is subindex 0x14, which keeps the product name entries contiguous
            // from 0x12 to 0x19.
            OdProductname2 = new OdEntUInt(node, "", 0x2010, 20, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdProductname3 = new OdEntUInt(node, "", 0x2010, 0x15, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdProductname4 = new OdEntUInt(node, "", 0x2010, 0x16, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdProductname5 = new OdEntUInt(node, "", 0x2010, 0x17, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdProductname6 = new OdEntUInt(node, "", 0x2010, 0x18, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
            OdProductname7 = new OdEntUInt(node, "", 0x2010, 0x19, 4, 3600000, SomeDelegates.OdUIntDelegateNothing);
        }

       

        

        /// <summary>
        /// Maps the model's software reference, hardware reference and name onto the string
        /// overload in that order.
        /// </summary>
        public void EmulateInfo(PellaNor pellaNor)
        {
            EmulateInfo(pellaNor.SoftwareReference, pellaNor.HardwareReference, pellaNor.Name);
        }

        public void EmulateInfo(string sw12NC, string hw12nc, string productName)
        {
            EmulateSoftware12NC(sw12NC);
            EmulateHardware12NC(hw12nc);
            EmulateProductName(productName);
            // The date is always this fixed string, so it overwrites any date set earlier through
            // EmulatedMfgDate.
            EmulatedMfgDate("y12w34");
            // The value is written with WriteDirectly, not EmulValue like the other entries.
            OdMfgWb.WriteDirectly(0x4b0);
        }

        /// <summary>
        /// Spreads up to 15 characters over four 32-bit entries, four characters each. For example,
        /// "ABC" leaves the buffer as A, B, C and then thirteen '\0', so OdSw12Nc0 receives A, B,
        /// C, '\0' and the other three receive all zero characters. A null string throws at the
        /// Length check.
        /// </summary>
        public void EmulateSoftware12NC(string softcode)
        {
            // Truncating to one less than the 16-slot buffer leaves room for the terminator. A
            // 20-character input keeps characters 0 to 14 and sets slot 15 to '\0'.
            if (softcode.Length > 15)
            {
                softcode = softcode.Substring(0, 15);
            }
            int length = softcode.Length;
            // A new char array starts all '\0', so slots past the terminator are already zero
            // without further clearing.
            char[] destination = new char[0x10];
            softcode.ToCharArray().CopyTo(destination, 0);
            // For an empty string the length is 0, so slot 0 is the terminator and all four
            // entries receive zero characters.
            destination[length] = '\0';
            // Slots are grouped in order, 0 to 3, 4 to 7 and so on. Any change to the buffer size
            // must keep these groupings in step.
            OdSw12Nc0.EmulValue((uint)SomeFunctions.Convert4Chars(destination[0], destination[1], destination[2], destination[3]));
            OdSw12Nc1.EmulValue((uint)SomeFunctions.Convert4Chars(destination[4], destination[5], destination[6], destination[7]));
            OdSw12Nc2.EmulValue((uint)SomeFunctions.Convert4Chars(destination[8], destination[9], destination[10], destination[11]));
            OdSw12Nc3.EmulValue((uint)SomeFunctions.Convert4Chars(destination[12], destination[13], destination[14], destination[15]));
        }

        /// <summary>
        /// Uses the same truncate, terminate and pack steps as EmulateSoftware12NC, writing to the
        /// four OdHw12Nc entries instead.
        /// </summary>
        public void EmulateHardware12NC(string hwcode)
        {
            if (hwcode.Length > 15)
            {
                hwcode = hwcode.Substring(0, 15);
            }
            int length = hwcode.Length;
            char[] destination = new char[0x10];
            hwcode.ToCharArray().CopyTo(destination, 0);
            destination[length] = '\0';
            OdHw12Nc0.EmulValue((uint)SomeFunctions.Convert4Chars(destination[0], destination[1], destination[2], destination[3]));
            OdHw12Nc1.EmulValue((uint)SomeFunctions.Convert4Chars(destination[4], destination[5], destination[6], destination[7]));
            OdHw12Nc2.EmulValue((uint)SomeFunctions.Convert4Chars(destination[8], destination[9], destination[10], destination[11]));
            OdHw12Nc3.EmulValue((uint)SomeFunctions.Convert4Chars(destination[12], destination[13], destination[14], destination[15]));
        }

        /// <summary>
        /// Spreads up to 31 characters over eight entries. For example, "Pump" fills OdProductname0
        /// with P, u, m, p, and the terminator starts OdProductname1.
        /// </summary>
        public void EmulateProductName(string productName)
        {
            if (productName.Length > 31)
            {
                productName = productName.Substring(0, 0x1f);
            }
            int length = productName.Length;
            char[] destination = new char[0x20];
            productName.ToCharArray().CopyTo(destination, 0);
            destination[length] = '\0';
            OdProductname0.EmulValue((uint)SomeFunctions.Convert4Chars(destination[0], destination[1], destination[2], destination[3]));
            OdProductname1.EmulValue((uint)SomeFunctions.Convert4Chars(destination[4], destination[5], destination[6], destination[7]));
            OdProductname2.EmulValue((uint)SomeFunctions.Convert4Chars(destination[8], destination[9], destination[10], destination[11]));
            OdProductname3.EmulValue((uint)SomeFunctions.Convert4Chars(destination[12], destination[13], destination[14], destination[15]));
            // The hex and decimal indices mix here, but the eight groups still cover slots 0
            // through 31 with no gap.
            OdProductname4.EmulValue((uint)SomeFunctions.Convert4Chars(destination[16], destination[17], destination[18], destination[0x13]));
            OdProductname5.EmulValue((uint)SomeFunctions.Convert4Chars(destination[20], destination[0x15], destination[0x16], destination[0x17]));
            OdProductname6.EmulValue((uint)SomeFunctions.Convert4Chars(destination[0x18], destination[0x19], destination[0x1a], destination[0x1b]));
            OdProductname7.EmulValue((uint)SomeFunctions.Convert4Chars(destination[0x1c], destination[0x1d], destination[0x1e], destination[0x1f]));
        }

        /// <summary>
        /// Fits at most 7 characters plus a terminator into the two date entries. With "y12w34",
        /// OdMfgDate0 receives y, 1, 2, w and OdMfgDate1 receives 3, 4 and two '\0'.
        /// </summary>
        public void EmulatedMfgDate(string hwcode)
        {
            if (hwcode.Length > 7)
            {
                hwcode = hwcode.Substring(0, 7);
            }
            int length = hwcode.Length;
            char[] destination = new char[8];
            hwcode.ToCharArray().CopyTo(destination, 0);
            // With exactly 7 characters the terminator lands in slot 7, the last slot of the
            // buffer.
            destination[length] = '\0';
            OdMfgDate0.EmulValue((uint)SomeFunctions.Convert4Chars(destination[0], destination[1], destination[2], destination[3]));
            OdMfgDate1.EmulValue((uint)SomeFunctions.Convert4Chars(destination[4], destination[5], destination[6], destination[7]));
        }
    }
}
