/*
 * Writable string entry with no stored value of its own. Reading goes through the get delegate,
 * and SetFromString hands the text to the set delegate and returns its result code as is.
 */
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Entry
{
    public class EntStringCfDelegates : IEntryW
    {
        readonly EntryDelegates.MyGetDelegate _get;
        readonly EntryDelegates.MySetDelegate _set;

        public EntStringCfDelegates(EntryDelegates.MyGetDelegate @get, EntryDelegates.MySetDelegate @set)
        {
            _get = @get;
            _set = @set;
        }

        public SomeEnum.SetValueCode SetFromString(string value)
        {
            return _set(value);
        }

        public override string ToString()
        {
            return _get();
        }

        /// <summary>
        /// Always null, so this entry carries no key.
        /// </summary>
        public IStrPtr Key
        {
            get { return null; }
        }

        /// <summary>
        /// ValueString, Obj and ToString each call the get delegate, so they reflect its current
        /// result; EntState is not consulted.
        /// </summary>
        public string ValueString => _get();

        public object Obj => _get();

        EEntState _recordValidity;
        public EEntState EntState
        {
            get => this._recordValidity;
            set => this._recordValidity = value;
        }
    }
}
