/*
 * Extends EntBoolCf with an optional precheck that can reject a parsed value before it is stored.
 * It also stores the value and calls OnChange only when the value actually differs from the
 * current one.
 */
using System;
using static ZalmeMex.Elements.SomeEnum;

namespace ZalmeMex.Entry
{
    public class EntBoolCfWithOnChange : EntBoolCf, IOnChange, IPreCheck<bool>
    {
        public DelPreCheck<bool> Precheck { get; private set; }

        public EntBoolCfWithOnChange (bool value, DelOnChange onchange) : base (value, onchange)
        {
        }

        /// <summary>
        /// Returns this so the precheck can be attached in the same expression that creates the
        /// entry.
        /// </summary>
        public EntBoolCfWithOnChange WithPreCheck (DelPreCheck<bool> preCheck)
        {
           Precheck = preCheck;
           return this;
        }

        public override SetValueCode SetFromString (string value)
        {
            var bufValue = false;
            if (Convert (value, ref bufValue))
            {
                if (Precheck != null)
                {
                    var res = Precheck (bufValue);
                    // A code that SetValueSuccess rejects is returned as is, and Value stays
                    // unchanged.
                    if (!SetValueSuccess (res))
                    {
                        return res;
                    }
                }
                // Setting the current value again returns Ok without writing or calling OnChange,
                // unlike the base SetFromString.
                if (Value != bufValue)
                {
                    Value = bufValue;
                    if (OnChange != null) { OnChange (); }
                }
                return SetValueCode.Ok;
            }
            return SetValueCode.InvalidData;
        }
    }
}
