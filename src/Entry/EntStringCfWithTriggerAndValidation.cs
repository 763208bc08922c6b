/*
 * String setting with an optional validation step. WithPreCheck installs a check that
 * SetFromString runs on any text that differs from the current value, and the text is stored and
 * OnChange raised only when the check succeeds. SetFromStringWithoutPreCheck stores a changed
 * value and raises OnChange without validating.
 */
using ZalmeMex.Elements;

namespace ZalmeMex.Entry
{
    public class EntStringCfWithTriggerAndValidation : EntStringCfWithTrigger,
                                                       IPreCheck<string>
    {
        DelPreCheck<string> _preCheck;

        public EntStringCfWithTriggerAndValidation(string value, DelOnChange onChange) : base(value, onChange)
        {
        }

        /// <summary>
        /// Returns this so the check can be chained onto construction. It is the only way to set
        /// Precheck.
        /// </summary>
        public EntStringCfWithTriggerAndValidation WithPreCheck(DelPreCheck<string> preCheck)
        {
            Precheck = preCheck;
            return this;
        }

        public override SomeEnum.SetValueCode SetFromString(string value)
        {
            // Ordinal string comparison. An identical value skips both the check and OnChange, and
            // the method still returns Ok.
            if (Value != value)
            {
                if (Precheck != null)
                {
                    // A failing code from the check is passed back to the caller, and Value keeps
                    // its old text.
                    SomeEnum.SetValueCode res = Precheck(value);
                    if (!SomeEnum.SetValueSuccess(res))
                    {
                        return res;
                    }
                }
                Value = value;
                if (OnChange != null)
                {
                    OnChange();
                }
            }
            else
            {
                Value = value;
            }
            return SomeEnum.SetValueCode.Ok;
        }

        public SomeEnum.SetValueCode SetFromStringWithoutPreCheck(string value)
        {
            // Uses the same change detection as SetFromString, so OnChange fires only when the
            // text differs.
            if (Value != value)
            {
                Value = value;
                if (OnChange != null)
                {
                    OnChange();
                }
            }
            else
            {
                Value = value;
            }
            return SomeEnum.SetValueCode.Ok;
        }

        public DelPreCheck<string> Precheck
        {
            get => this._preCheck;
            private set => this._preCheck = value;
        }
    }
}
