/*
 * Plain integer entry with a settable validity state. ValueString shows the number only while
 * EntState is Valid, and the not-available marker otherwise.
 */
namespace ZalmeMex.Entry
{
    public class EntInt : IEntryInt,
                          IEntry
    {
        int _value;
        public int Value
        {
            get => this._value;
            set => this._value = value;
        }

        public EntInt(int value)
        {
            Value = value;
        }

        /// <summary>
        /// Leaves Value at 0 and EntState at the enum's default value.
        /// </summary>
        public EntInt()
        {
        }

        public string ValueString => EntState != EEntState.Valid ? EntryHelper.NotAvailable : Value.ToString();

        /// <summary>
        /// Boxes the current value on each read.
        /// </summary>
        public object Obj => Value;

        EEntState _recordValidity;
        public EEntState EntState
        {
            get => this._recordValidity;
            set => this._recordValidity = value;
        }
    }
}
