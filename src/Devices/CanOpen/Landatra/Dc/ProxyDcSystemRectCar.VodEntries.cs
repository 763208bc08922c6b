/*
 * Builds the DC system's VOD entries by constructing one VodEntry per object. Each call passes the
 * shared ListVodDcSystem, a hex index, a subindex, a third numeric argument, a getter delegate,
 * and either a setter delegate or null. The new objects are never stored here, so any lasting
 * effect of each call comes from the VodEntry constructor, which receives ListVodDcSystem. The
 * getter and setter names follow the decimal form of the index and subindex.
 */
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Features.CanOpen.OdEntries;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    public partial class ProxyDcSystemRectCar : ProxyDcSystemRect
    {
        #region Vodnič

        /// <summary>
        /// Creates 105 entries, in ascending order of index and, within an index, of subindex. Of
        /// these, 37 pass null as the last argument and 68 pass a setter delegate.
        /// </summary>
        private void InitVodDc()
        {
            #region Výstupy z usměrňovače

            // Worked example of the naming: 0x2000 is 8192 in decimal and subindex 0x01 is 1,
            // which gives Vod8192Sub1Get. A new entry must keep the hex arguments and the decimal
            // method names in step. Every entry of this group passes null as its setter.
            new VodEntry(ListVodDcSystem, 0x2000, 0x01, 0x02, Vod8192Sub1Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x02, 0x01, Vod8192Sub2Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x03, 0x01, Vod8192Sub3Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x04, 0x01, Vod8192Sub4Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x05, 0x01, Vod8192Sub5Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x06, 0x01, Vod8192Sub6Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x07, 0x01, Vod8192Sub7Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x08, 0x01, Vod8192Sub8Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x09, 0x01, Vod8192Sub9Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x0A, 0x01, Vod8192Sub10Get, null);
            // Subindexes 0x0B and 0x0C pass 0x04 as the third argument, while their neighbours
            // pass 0x01 or 0x02. This value is chosen per entry and must not be copied from the
            // line above.
            new VodEntry(ListVodDcSystem, 0x2000, 0x0B, 0x04, Vod8192Sub11Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x0C, 0x04, Vod8192Sub12Get, null);
            // Subindex 0x0D (13) is not created, so this group jumps from Sub12 to Sub14, and no
            // Vod8192Sub13Get is referenced here.
            new VodEntry(ListVodDcSystem, 0x2000, 0x0E, 0x01, Vod8192Sub14Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x0F, 0x01, Vod8192Sub15Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x10, 0x02, Vod8192Sub16Get, null);
            new VodEntry(ListVodDcSystem, 0x2000, 0x11, 0x02, Vod8192Sub17Get, null);

            #endregion

            #region Vypočítané/měřené hodnoty

            // Index 0x2001 is 8193. Each of its eight entries passes 0x02 as the third argument
            // and null as the setter.
            new VodEntry(ListVodDcSystem, 0x2001, 0x01, 0x02, Vod8193Sub1Get, null);
            new VodEntry(ListVodDcSystem, 0x2001, 0x02, 0x02, Vod8193Sub2Get, null);
            new VodEntry(ListVodDcSystem, 0x2001, 0x03, 0x02, Vod8193Sub3Get, null);
            new VodEntry(ListVodDcSystem, 0x2001, 0x04, 0x02, Vod8193Sub4Get, null);
            new VodEntry(ListVodDcSystem, 0x2001, 0x05, 0x02, Vod8193Sub5Get, null);
            new VodEntry(ListVodDcSystem, 0x2001, 0x06, 0x02, Vod8193Sub6Get, null);
            new VodEntry(ListVodDcSystem, 0x2001, 0x07, 0x02, Vod8193Sub7Get, null);
            new VodEntry(ListVodDcSystem, 0x2001, 0x08, 0x02, Vod8193Sub8Get, null);

            #endregion

            #region Napětí baterií

            // Index 0x2002 is 8194, with subindexes 1 to 3 and no setter.
            new VodEntry(ListVodDcSystem, 0x2002, 0x01, 0x02, Vod8194Sub1Get, null);
            new VodEntry(ListVodDcSystem, 0x2002, 0x02, 0x02, Vod8194Sub2Get, null);
            new VodEntry(ListVodDcSystem, 0x2002, 0x03, 0x02, Vod8194Sub3Get, null);

            #endregion

            #region Rezistory

            // Index 0x2003 is not created, so the next group is 0x2004 (8196), with subindexes
            // 0x01 to 0x06 and no setter.
            new VodEntry(ListVodDcSystem, 0x2004, 0x01, 0x02, Vod8196Sub1Get, null);
            new VodEntry(ListVodDcSystem, 0x2004, 0x02, 0x02, Vod8196Sub2Get, null);
            new VodEntry(ListVodDcSystem, 0x2004, 0x03, 0x02, Vod8196Sub3Get, null);
            new VodEntry(ListVodDcSystem, 0x2004, 0x04, 0x02, Vod8196Sub4Get, null);
            new VodEntry(ListVodDcSystem, 0x2004, 0x05, 0x02, Vod8196Sub5Get, null);
            new VodEntry(ListVodDcSystem, 0x2004, 0x06, 0x02, Vod8196Sub6Get, null);

            #endregion

            #region Datum výroby systému a usměrňovačů

            // Index 0x2006 is 8198. Its single entry passes 0x01 and null.
            new VodEntry(ListVodDcSystem, 0x2006, 0x01, 0x01, Vod8198Sub1Get, null);

            #endregion

            #region Poplachy usměrňovače

            // From index 0x2021 (8225) on, entries pass a setter beside the getter, both named
            // with the same index and subindex. Only subindexes 1, 2, 4, 6, 8, 10 and 11 are
            // created for this index.
            new VodEntry(ListVodDcSystem, 0x2021, 0x01, 0x02, Vod8225Sub1Get, Vod8225Sub1Set);
            new VodEntry(ListVodDcSystem, 0x2021, 0x02, 0x02, Vod8225Sub2Get, Vod8225Sub2Set);
            new VodEntry(ListVodDcSystem, 0x2021, 0x04, 0x02, Vod8225Sub4Get, Vod8225Sub4Set);
            new VodEntry(ListVodDcSystem, 0x2021, 0x06, 0x02, Vod8225Sub6Get, Vod8225Sub6Set);
            new VodEntry(ListVodDcSystem, 0x2021, 0x08, 0x02, Vod8225Sub8Get, Vod8225Sub8Set);
            new VodEntry(ListVodDcSystem, 0x2021, 0x0A, 0x02, Vod8225Sub10Get, Vod8225Sub10Set);
            new VodEntry(ListVodDcSystem, 0x2021, 0x0B, 0x02, Vod8225Sub11Get, Vod8225Sub11Set);

            #endregion

            #region Poplachy systému

            // Index 0x2022 is 8226, with one entry that has both getter and setter.
            new VodEntry(ListVodDcSystem, 0x2022, 0x01, 0x02, Vod8226Sub1Get, Vod8226Sub1Set);

            #endregion Poplachy systému

            #region Vstupy Systému

            // Index 0x2023 is 8227. It creates subindexes 1 to 4 and then 8, leaving 5 to 7
            // uncreated.
            new VodEntry(ListVodDcSystem, 0x2023, 0x01, 0x02, Vod8227Sub1Get, Vod8227Sub1Set);
            new VodEntry(ListVodDcSystem, 0x2023, 0x02, 0x02, Vod8227Sub2Get, Vod8227Sub2Set);
            new VodEntry(ListVodDcSystem, 0x2023, 0x03, 0x02, Vod8227Sub3Get, Vod8227Sub3Set);
            new VodEntry(ListVodDcSystem, 0x2023, 0x04, 0x02, Vod8227Sub4Get, Vod8227Sub4Set);
            new VodEntry(ListVodDcSystem, 0x2023, 0x08, 0x02, Vod8227Sub8Get, Vod8227Sub8Set);

            #endregion Vstupy Systému

            #region Nastavení nabíjení baterií

            // Index 0x2024 is 8228. Subindex 0x01 passes 0x01 as the third argument, while
            // subindexes 0x02 to 0x05 pass 0x02.
            new VodEntry(ListVodDcSystem, 0x2024, 0x01, 0x01, Vod8228Sub1Get, Vod8228Sub1Set);
            new VodEntry(ListVodDcSystem, 0x2024, 0x02, 0x02, Vod8228Sub2Get, Vod8228Sub2Set);
            new VodEntry(ListVodDcSystem, 0x2024, 0x03, 0x02, Vod8228Sub3Get, Vod8228Sub3Set);
            new VodEntry(ListVodDcSystem, 0x2024, 0x04, 0x02, Vod8228Sub4Get, Vod8228Sub4Set);
            new VodEntry(ListVodDcSystem, 0x2024, 0x05, 0x02, Vod8228Sub5Get, Vod8228Sub5Set);

            #endregion Nastavení nabíjení baterií

            #region Počty Uživatelských Alarmů

            // Index 0x2025 is 8229, with six entries covering subindexes 1 to 6, each with a
            // setter.
            new VodEntry(ListVodDcSystem, 0x2025, 0x01, 0x02, Vod8229Sub1Get, Vod8229Sub1Set);
            new VodEntry(ListVodDcSystem, 0x2025, 0x02, 0x02, Vod8229Sub2Get, Vod8229Sub2Set);
            new VodEntry(ListVodDcSystem, 0x2025, 0x03, 0x02, Vod8229Sub3Get, Vod8229Sub3Set);
            new VodEntry(ListVodDcSystem, 0x2025, 0x04, 0x02, Vod8229Sub4Get, Vod8229Sub4Set);
            new VodEntry(ListVodDcSystem, 0x2025, 0x05, 0x02, Vod8229Sub5Get, Vod8229Sub5Set);
            new VodEntry(ListVodDcSystem, 0x2025, 0x06, 0x02, Vod8229Sub6Get, Vod8229Sub6Set);

            #endregion Počty Uživatelských Alarmů

            #region Text pro první řádek displeje

            // Index 0x2027 is 8231. Index 0x2026 is not created, so this follows directly after
            // 0x2025.
            new VodEntry(ListVodDcSystem, 0x2027, 0x01, 0x01, Vod8231Sub1Get, Vod8231Sub1Set);

            #endregion

            #region Časové okénko časovaného nabíjení

            // Index 0x2030 (8240) has only a getter, while every following 0x2031 (8241) entry
            // also takes a setter. Both indexes pass 0x04 as the third argument.
            new VodEntry(ListVodDcSystem, 0x2030, 0x01, 0x04, Vod8240Sub1Get, null);
            // Index 0x2031 covers subindexes 0x01 to 0x20 (1 to 32) without gaps. From 0x0A on,
            // the hex subindex and the decimal Sub suffix look different: for example, 0x1F
            // corresponds to Sub31.
            new VodEntry(ListVodDcSystem, 0x2031, 0x01, 0x04, Vod8241Sub1Get, Vod8241Sub1Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x02, 0x04, Vod8241Sub2Get, Vod8241Sub2Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x03, 0x04, Vod8241Sub3Get, Vod8241Sub3Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x04, 0x04, Vod8241Sub4Get, Vod8241Sub4Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x05, 0x04, Vod8241Sub5Get, Vod8241Sub5Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x06, 0x04, Vod8241Sub6Get, Vod8241Sub6Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x07, 0x04, Vod8241Sub7Get, Vod8241Sub7Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x08, 0x04, Vod8241Sub8Get, Vod8241Sub8Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x09, 0x04, Vod8241Sub9Get, Vod8241Sub9Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x0A, 0x04, Vod8241Sub10Get, Vod8241Sub10Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x0B, 0x04, Vod8241Sub11Get, Vod8241Sub11Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x0C, 0x04, Vod8241Sub12Get, Vod8241Sub12Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x0D, 0x04, Vod8241Sub13Get, Vod8241Sub13Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x0E, 0x04, Vod8241Sub14Get, Vod8241Sub14Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x0F, 0x04, Vod8241Sub15Get, Vod8241Sub15Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x10, 0x04, Vod8241Sub16Get, Vod8241Sub16Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x11, 0x04, Vod8241Sub17Get, Vod8241Sub17Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x12, 0x04, Vod8241Sub18Get, Vod8241Sub18Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x13, 0x04, Vod8241Sub19Get, Vod8241Sub19Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x14, 0x04, Vod8241Sub20Get, Vod8241Sub20Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x15, 0x04, Vod8241Sub21Get, Vod8241Sub21Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x16, 0x04, Vod8241Sub22Get, Vod8241Sub22Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x17, 0x04, Vod8241Sub23Get, Vod8241Sub23Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x18, 0x04, Vod8241Sub24Get, Vod8241Sub24Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x19, 0x04, Vod8241Sub25Get, Vod8241Sub25Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x1A, 0x04, Vod8241Sub26Get, Vod8241Sub26Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x1B, 0x04, Vod8241Sub27Get, Vod8241Sub27Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x1C, 0x04, Vod8241Sub28Get, Vod8241Sub28Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x1D, 0x04, Vod8241Sub29Get, Vod8241Sub29Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x1E, 0x04, Vod8241Sub30Get, Vod8241Sub30Set);
            new VodEntry(ListVodDcSystem, 0x2031, 0x1F, 0x04, Vod8241Sub31Get, Vod8241Sub31Set);
            // This is the last subindex of 0x2031: 0x20 is 32, matching Vod8241Sub32Get and
            // Vod8241Sub32Set.
            new VodEntry(ListVodDcSystem, 0x2031, 0x20, 0x04, Vod8241Sub32Get, Vod8241Sub32Set);

            #endregion

            // Index 0x2040 is 8256. Every one of its eleven entries passes 0x01 as the third
            // argument together with a setter.
            new VodEntry(ListVodDcSystem, 0x2040, 0x01, 0x01, Vod8256Sub1Get, Vod8256Sub1Set);
            new VodEntry(ListVodDcSystem, 0x2040, 0x02, 0x01, Vod8256Sub2Get, Vod8256Sub2Set);
            new VodEntry(ListVodDcSystem, 0x2040, 0x03, 0x01, Vod8256Sub3Get, Vod8256Sub3Set);
            new VodEntry(ListVodDcSystem, 0x2040, 0x04, 0x01, Vod8256Sub4Get, Vod8256Sub4Set);
            // Subindexes 5 to 10 are not created, so the sequence resumes at 0x0B (11) and 0x0C
            // (12).
            new VodEntry(ListVodDcSystem, 0x2040, 0x0B, 0x01, Vod8256Sub11Get, Vod8256Sub11Set);
            new VodEntry(ListVodDcSystem, 0x2040, 0x0C, 0x01, Vod8256Sub12Get, Vod8256Sub12Set);
            // The subindexes here are sparse: 0x29 is 41 and 0x33 is 51, matching the Sub41 and
            // Sub51 method names.
            new VodEntry(ListVodDcSystem, 0x2040, 0x29, 0x01, Vod8256Sub41Get, Vod8256Sub41Set);
            new VodEntry(ListVodDcSystem, 0x2040, 0x33, 0x01, Vod8256Sub51Get, Vod8256Sub51Set);
            // Subindexes 0xC9, 0xCA and 0xCB are 201, 202 and 203, the highest subindexes created
            // in this method.
            new VodEntry(ListVodDcSystem, 0x2040, 0xC9, 0x01, Vod8256Sub201Get, Vod8256Sub201Set);
            new VodEntry(ListVodDcSystem, 0x2040, 0xCA, 0x01, Vod8256Sub202Get, Vod8256Sub202Set);
            new VodEntry(ListVodDcSystem, 0x2040, 0xCB, 0x01, Vod8256Sub203Get, Vod8256Sub203Set);

            // Index 0x2042 (8258) ends the method with two getter-only entries that pass 0x04.
            // Index 0x2041 is not created.
            new VodEntry(ListVodDcSystem, 0x2042, 0x01, 0x04, Vod8258Sub1Get, null);
            new VodEntry(ListVodDcSystem, 0x2042, 0x02, 0x04, Vod8258Sub2Get, null);
        }

        #endregion Vodnič
    }
}
