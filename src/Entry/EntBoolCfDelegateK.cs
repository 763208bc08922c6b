/*
 * Exposes a boolean held elsewhere as a keyed entry, reading and writing it through the delegates
 * given at construction. The constructor adds the entry to the device's Entries list, and its
 * state is always reported as Valid.
 */
using ZalmeMex.Elements;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Entry
{
    public class EntBoolCfDelegateK : IEntryBool, IEntryW, IEntryK, IEntry, IKey
    {
        public delegate bool ReadBooleanDelegate ();

        public delegate void WriteBooleanDelegate (bool value);

        public IStrPtr Key { get; set; } // IEntryK

        private readonly ReadBooleanDelegate _getBool;
        private readonly WriteBooleanDelegate _setBool;

        public EntBoolCfDelegateK (IDevice dev, string uid, ReadBooleanDelegate readDelegate, WriteBooleanDelegate writeDelegate)
        {
            // The key is built from uid with InternalStr.New.
            Key = InternalStr.New (uid);
            _getBool = readDelegate;
            _setBool = writeDelegate;
            // dev must not be null, because the entry registers itself in dev.Entries before the
            // constructor returns.
            dev.Entries.Add (this);
        }

        public EEntState EntState // IEntry
        {
            get { return EEntState.Valid; }
        }

        public string ValueString // IEntry
        {
            get { return (Value == true).ToString (CompasStaticVars.TheCultureInfo); }
        }

        public object Obj // IEntry
        {
            get { return Value; }
        }

        public bool Value // IEntryBool
        {
            // Without a read delegate, the value reads as false.
            get { return (_getBool != null) && _getBool (); }
            set
            {
                // Without a write delegate, assignments are silently ignored.
                if (_setBool != null)
                {
                    _setBool (value);
                }
            }
        }

        public uint AsUint () // IEntryBool
        {
            // true maps to 1 and false maps to 0.
            return (Value == true) ? 1u : 0u;
        }

        public SomeEnum.SetValueCode SetFromString (string value) // IEntryW
        {
            // The read-only check comes before parsing, so any text sent to an entry without a
            // write delegate returns ReadOnlyVariable.
            if (_setBool != null)
            {
                var bufValue = false;
                if (SomeFunctions.TryParseAndWriteBoolean(value, ref bufValue))
                {
                    Value = bufValue;
                    return SomeEnum.SetValueCode.Ok;
                }
                else
                {
                    return SomeEnum.SetValueCode.InvalidData;
                }
            }
            return SomeEnum.SetValueCode.ReadOnlyVariable;
        }
    }
}
