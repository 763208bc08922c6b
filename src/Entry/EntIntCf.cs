/*
 * Range-limited integer setting. Text from outside is parsed by Convert against Min and Max, and
 * SetFromString stores the number only when that parse succeeds; otherwise it reports the allowed
 * range. Assigning Value directly skips the range check.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Entry
{
    public class EntIntCf : EntInt,
                            IEntryW,
                            IMinMax,
                            IEntryConvertible<Int32>,
                            IEntryEnum<Int32>
    {
        public Int32 Min;
        public Int32 Max;

        public EntIntCf(int value, int min, int max)
        {
            Value = value;
            Min = min;
            Max = max;
        }

        public object MinObj => Min;

        public object MaxObj => Max;

        /// <summary>
        /// Hands parsing and the bounds check to TryParseAndWriteInt with Min and Max, and returns
        /// whether it succeeded.
        /// </summary>
        public bool Convert(string value, ref int converted)
        {
            return value.TryParseAndWriteInt(ref converted,
                                             true,
                                             Min,
                                             Max);
        }

        /// <summary>
        /// Virtual so that derived entries can change how text is accepted.
        /// </summary>
        public virtual SomeEnum.SetValueCode SetFromString(string value)
        {
            Int32 converted = 0;
            // On failure Value keeps its old number, so with range 0..10 the text "12" is
            // rejected.
            if (Convert(value,
                        ref converted))
            {
                Value = converted;
                return SomeEnum.SetValueCode.Ok;
            }
            // The failure code carries Min and Max as text formatted with the shared culture.
            return SomeEnum.SetValueCode.InvalidData.NotInValidRange(Min.ToString(CompasStaticVars.TheCultureInfo),
                                                                     Max.ToString(CompasStaticVars.TheCultureInfo));
        }

        public bool IsValidValue(int val)
        {
            // Inclusive on both ends, the same bounds that Convert passes to the parser.
            return (val >= Min) && (val <= Max);
        }
    }
}
