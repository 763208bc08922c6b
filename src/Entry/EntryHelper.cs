/*
 * Shared pieces for entries: the "-" marker, as text and as an interned pointer, shown when an
 * entry is not valid, and a check that combines two entries' states.
 */
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
    internal static class EntryHelper
    {
        public static string NotAvailable;

        public static IStrPtr NotAvailablePtr;

        /// <summary>
        /// Returns Valid only when both entries are Valid. Any other state of either one collapses
        /// to Invalid.
        /// </summary>
        public static EEntState CombineEntState(IEntry ent1, IEntry ent2)
        {
            if (ent1.EntState != EEntState.Valid)
            {
                return EEntState.Invalid;
            }
            if (ent2.EntState != EEntState.Valid)
            {
                return EEntState.Invalid;
            }
            return EEntState.Valid;
        }

        static EntryHelper()
        {
            NotAvailable = "-";
            NotAvailablePtr = InternalStr.New("-");
        }
    }
}
