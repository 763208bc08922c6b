/*
 * Implements a boolean configuration entry that can be set from text. The text is parsed with
 * SomeFunctions.TryParseAndWriteBoolean, the result is stored in the EntBool base, and the
 * optional OnChange callback runs. Its fixed list of choices offers "True" and "False".
 */
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;
using System.Collections.Generic;
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Entry
{
    public class EntBoolCf : EntBool, IEntryW, IListOfChoice, IEntryConvertible<bool>, IEntryEnum<bool>, IEntry
    {
        /// <summary>
        /// One static list shared by every instance. ListOfChoices returns this same object rather
        /// than a copy.
        /// </summary>
        private static readonly List<string> ListChoices = new List<string> { "True", "False" };
        public DelOnChange OnChange { get; set; }

        public EntBoolCf (bool value, DelOnChange onchange) : base (value)
        {
            OnChange = onchange;
        }

        public EntBoolCf (bool value) : base (value)
        {
        }

        /// override IEntryConvertible<bool>
        public bool Convert (string value, ref bool converted)
        {
            return SomeFunctions.TryParseAndWriteBoolean (value, ref converted);
        }

        /// override IEntryW
        public virtual SetValueCode SetFromString (string value)
        {
            var bufValue = false;
            if (Convert (value, ref bufValue))
            {
                Value = bufValue;
                // OnChange fires after every successful parse, even when the stored value is
                // unchanged.
                if (OnChange != null) { OnChange (); }
                return SetValueCode.Ok;
            }
            // When parsing fails, Value is left untouched and no callback runs.
            return SetValueCode.InvalidData;
        }

        public List<string> ListOfChoices { get { return ListChoices; } }
    }
}
