/*
 * Provides a time-typed variable for the ST interpreter that keeps its value as text, along with
 * two static converters between millisecond counts and t#-style text.
 * CreateOrGetFromSTFunctionBlockVariables looks the name up in the function block's input, output
 * or internal map according to the sense. It builds a new local variable only when the name is not
 * found there. GetTimeFromUInt32 splits a count into days, hours, minutes, seconds and
 * milliseconds, and GetUInt32FromTimeString adds each unit back up recursively.
 */
namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    using ZalmeMex.Elements;
    using ZalmeMex.Monitoring;

    public class TIME : STVariable
    {
        public readonly uint MinValue = 0; 
        public readonly uint MaxValue = uint.MaxValue;
        public string Value;

        private TIME(STFunctionBlock stFunctionBlock, string name, STDataType type, STEnum.VariableSense sense, STEnum.VariableAccessLevel accessLevel)
            : base(stFunctionBlock, name, sense, type, accessLevel)
        {
            Value = "";
        }

        public static TIME CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense)
        {
            // A found variable of another type yields null through the as cast rather than a new
            // TIME; Internal and None both search the internal map.
            if (sense == STEnum.VariableSense.Input && stFunctionBlock.DicoInputVariables.ContainsKey(name))
            {
                return (stFunctionBlock.DicoInputVariables[name] as TIME);
            }
            if (sense == STEnum.VariableSense.Output && stFunctionBlock.DicoOutputVariables.ContainsKey(name))
            {
                return (stFunctionBlock.DicoOutputVariables[name] as TIME);
            }
            if ((sense == STEnum.VariableSense.Internal || sense == STEnum.VariableSense.None) && stFunctionBlock.DicoInternalVariables.ContainsKey(name))
            {
                return (stFunctionBlock.DicoInternalVariables[name] as TIME);
            }

            return new TIME(stFunctionBlock, name, STDataType.TypeTime, sense, STEnum.VariableAccessLevel.Local);
        }
        /// <summary>
        /// Any text is stored unchanged and the result is always Ok; no time syntax is checked.
        /// </summary>
        public SomeEnum.SetValueCode Set(string value)
        {
            Value = value;
            return SomeEnum.SetValueCode.Ok;
        }

        public string Get()
        {
            return Value.ToString(CompasStaticVars.TheCultureInfo);
        }

        public object GetObj()
        {
            return Value;
        }
        
        /// <summary>
        /// Builds text such as t#1d2h3m4.005s; 93784005 ms gives t#1d2h3m4.005s. Milliseconds are
        /// written as three decimals, so 1050 ms gives t#1.050s, and zero gives just t#.
        /// </summary>
        public static bool GetTimeFromUInt32(uint source, ref string target)
        {
            uint days = source / 1000 / 60 / 60 / 24;
            // Each step keeps only the remainder below the current unit, so units that are zero
            // are simply skipped: 3600005 ms gives t#1h0.005s, and uint.MaxValue gives
            // t#49d17h2m47.295s.
            uint temp = source % 86400000;
            uint hours = temp / 1000 / 60 / 60;
            temp = temp % 3600000;
            uint mins = temp / 1000 / 60;
            temp = temp % 60000;
            uint s = temp / 1000;
            uint ms = temp % 1000;
            target = "t#";
            if (days != 0) target = target + days + "d";
            if (hours != 0) target = target + hours + "h";
            if (mins != 0) target = target + mins + "m";
            if (s != 0)
            {
                if (ms != 0)
                { target = target + s + "." + ms.ToString("000") + "s"; }
                else
                { target = target + s + "s"; }
            }
            else if (ms != 0) target = target + "0." + ms.ToString("000") + "s";

            return true;
        }
#region convert from a time string to an uint32
        /// <summary>
        /// Convert a text string to a uInit32.
        /// </summary>
        /// <param name="source">The string source.</param>
        /// <param name="target">The target uInt32.</param>
        /// <returns>Whether the whole string was converted.</returns>
        public static bool GetUInt32FromTimeString(string source, ref uint target)
        {
            // The recursion ends here once the text is used up, so "t#" gives 0 and true; leftover
            // text with no unit letter, such as "5", falls through the loop and returns false.
            if (source == "") return true;
            var myInt = 0;

            for (int i = 0; i < source.Length; i++)
            {
                switch (source[i])
                {
                    case '#':
                        // Only '#' resets target; text without it adds onto the caller's value, so
                        // the caller must start target at 0. For "t#1h30m" the calls add 3600000
                        // and then 1800000, giving 5400000.
                        target = 0;
                        return GetUInt32FromTimeString(source.Substring(i + 1, source.Length - i - 1), ref target);
                    case 'd':
                        SomeFunctions.TryParseAndWriteInt(source.Substring(0, i), ref myInt, false, 0, int.MaxValue);
                        target += (uint)(myInt * 24 * 60 * 60 * 1000);
                        return GetUInt32FromTimeString(source.Substring(i + 1, source.Length - i - 1), ref target);
                    case 'h':
                        SomeFunctions.TryParseAndWriteInt(source.Substring(0, i), ref myInt, false, 0, int.MaxValue);
                        target += (uint)(myInt * 60 * 60 * 1000);
                        return GetUInt32FromTimeString(source.Substring(i + 1, source.Length - i - 1), ref target);
                    case 'm':
                        SomeFunctions.TryParseAndWriteInt(source.Substring(0, i), ref myInt, false, 0, int.MaxValue);
                        target += (uint)(myInt * 60 * 1000);
                        return GetUInt32FromTimeString(source.Substring(i + 1, source.Length - i - 1), ref target);
                    // The '.' takes the whole seconds; the digits after it up to 's' are the
                    // fraction, read as three decimals, so "1.5s" gives 1500 and "4.005s" 4005.
                    case '.':
                        SomeFunctions.TryParseAndWriteInt(source.Substring(0, i), ref myInt, false, 0, int.MaxValue);
                        target += (uint)(myInt * 1000);
                        var fractionEnd = source.IndexOf('s', i);
                        // A '.' with no later 's' fails the whole conversion, and target keeps
                        // whatever was added before it.
                        if (fractionEnd == -1) return false;
                        var fraction = 0;
                        // A fraction longer than three digits is cut short: "1.23456s" gives 1234.
                        SomeFunctions.TryParseAndWriteInt(source.Substring(i + 1, fractionEnd - i - 1).PadRight(3, '0').Substring(0, 3), ref fraction, false, 0, int.MaxValue);
                        target += (uint)fraction;
                        return GetUInt32FromTimeString(source.Substring(fractionEnd + 1), ref target);
                    case 's':
                        SomeFunctions.TryParseAndWriteInt(source.Substring(0, i), ref myInt, false, 0, int.MaxValue);
                        target += (uint)(myInt * 1000);
                        return GetUInt32FromTimeString(source.Substring(i + 1, source.Length - i - 1), ref target);
                }
            }
            return false;
        }
#endregion convert from a time string to an uint32
    }
}
