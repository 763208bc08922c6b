/*
 * Describes one bindable feature and its link to at most one selector. The EntIoMode field is the
 * back reference that the selector sets when linking. While it is set, Entry, ValueString and the
 * freshness check read through the selector's entry.
 */
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Entry;
using IEntryString = ZalmeMex.Entry.IEntryString;

namespace ZalmeMex.Features.IoMgr
{
    public class IoModeLk<T> : IIoMode where T : IEntry
    {
        public EntIoMode<T> EntIoMode;

        public Equipment Equ { get; private set; }
        public string Name { get; private set; }
        public uint Id { get; private set; }

        public IoModeLk(Equipment equ, string name, uint id)
        {
            Equ = equ;
            Name = name;
            Id = id;
        }

        /// <summary>
        /// Builds the key that collections and selector strings match on. With no equipment, Name
        /// "GlobalRelay" and Id 3, the key is "GlobalRelay(3)"; an Id of 0 adds no suffix.
        /// </summary>
        public string ToConfigString()
        {
            var var = "";
            if (Equ != null) var += Equ.GetRelShortName();
            var += Name;
            if (Id != 0) var += "(" + Id + ")";
            return var;
        }

        public bool IsLinked => EntIoMode != null;

        /// <summary>
        /// IsLinked is tested first, so the age is read only when linked. An entry that is not
        /// IRefresh reports 0 ms and passes for any timeout above 0.
        /// </summary>
        public bool IsLinkedAndStillValid(uint timeoutMs)
        {
            return IsLinked && EntryTimeMsSinceLastUpdate < timeoutMs;
        }

        public T Entry
        {
            get
            {
                if (EntIoMode == null) return default(T);
                return EntIoMode.Entry;
            }
        }

        public uint EntryTimeMsSinceLastUpdate
        {
            get
            {
                if (EntIoMode.Entry is IRefresh var) return var.TimeMsSinceLastUpdate;
                return 0;
            }
        }

        public string ValueString => IsLinked ? Entry.ValueString : "--";

        /// <summary>
        /// Also clears the selector side, leaving its string at "Custom" with no selection.
        /// </summary>
        public void Unlink()
        {
            EntIoMode.Unlink();
            EntIoMode = null;
        }
    }
}
