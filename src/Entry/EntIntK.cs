/*
 * Keyed integer entry that adds itself to the given device's entry collection when constructed.
 * ValueString gives the not-available marker unless EntState is Valid.
 */
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
    public class EntIntK : IEntryInt,
                           IEntryK
    {
        int _value;

        public EntIntK(IDevice dev,
                       string uid)
        {
            Key = InternalStr.New(uid);
            // Unlike EntIntCfK, the entry is added without looking for an existing entry under the
            // same key. A null device skips registration.
            if (dev != null)
            {
                dev.Entries.Add(this);
            }
        }

        public IStrPtr Key { get; set; }

        public int Value
        {
            get => this._value;
            set => this._value = value;
        }

        public string ValueString => EntState != EEntState.Valid ? EntryHelper.NotAvailable : Value.ToString();

        public object Obj => Value;

        EEntState _recordValidity;
        public EEntState EntState
        {
            get => this._recordValidity;
            set => this._recordValidity = value;
        }
    }
}
