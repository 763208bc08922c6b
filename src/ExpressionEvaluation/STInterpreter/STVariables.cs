using System;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    /// <summary>
    /// Interpreter variable holding an unsigned 16-bit value. The accepted range is 0 to 65535, and
    /// the value is set and read as text.
    /// </summary>
    public class WORD : STVariable
    {
        public readonly ushort MinValue;
        public readonly ushort MaxValue;
        public UInt16 Value = 0;
        private WORD(STFunctionBlock stFunctionBlock, string name, STDataType type, STEnum.VariableSense sense, STEnum.VariableAccessLevel accessLevel)
            : base(stFunctionBlock, name, sense, type, accessLevel)
        {
            MinValue = 0;
            MaxValue = 65535;
        }

        /// <summary>
        /// Returns the variable already registered under this name in the dictionary chosen by
        /// sense. Otherwise it builds a new Local one. If the registered entry is of another type,
        /// the "as" cast returns null rather than a new variable. Only Input, Output and Internal
        /// are looked up, so any other sense always builds a new variable.
        /// </summary>
        public static WORD CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense)
        {
            if (sense == STEnum.VariableSense.Input && stFunctionBlock.DicoInputVariables.ContainsKey(name))
                return stFunctionBlock.DicoInputVariables[name] as WORD;
            else if (sense == STEnum.VariableSense.Output && stFunctionBlock.DicoOutputVariables.ContainsKey(name))
                return stFunctionBlock.DicoOutputVariables[name] as WORD;
            else if ((sense == STEnum.VariableSense.Internal || sense == STEnum.VariableSense.None) && stFunctionBlock.DicoInternalVariables.ContainsKey(name))
                return stFunctionBlock.DicoInternalVariables[name] as WORD;
            return new WORD(stFunctionBlock, name, STDataType.TypeWord, sense, STEnum.VariableAccessLevel.Local);
        }

        /// <summary>
        /// Puts input "value" in the variable "value"; return error or ok (true if ok).
        /// </summary>
        /// <param name="value">value is a string (to have the exact container of all values).</param>
        /// <returns>ok or not ok</returns>
        public SomeEnum.SetValueCode Set(string value)
        {
            // The helper is given MinValue and MaxValue as bounds. Text it rejects is reported as
            // BadArgument.
            if (SomeFunctions.TryParseAndWriteUShort(value, ref Value, MinValue, MaxValue))
                return SomeEnum.SetValueCode.Ok;
            else
                return SomeEnum.SetValueCode.BadArgument;
        }

        /// <summary>
        /// Returns the current value as a string (to have the exact container of all values).
        /// </summary>
        /// <returns>a string containing the value of the variable</returns>
        public string Get()
        {
            // Formats with the shared culture, so the text does not depend on the machine locale.
            return Value.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// Boxes a UInt16, so a caller must unbox to exactly that type.
        /// </summary>
        public object GetObj()
        {
            return Value;
        }

    }

    /// <summary>
    /// Interpreter variable holding a signed 8-bit value, from -128 to 127.
    /// </summary>
    public class SINT : STVariable
    {
        public readonly sbyte MinValue;
        public readonly sbyte MaxValue;
        public SByte Value = 0;
        private SINT(STFunctionBlock stFunctionBlock, string name, STDataType type, STEnum.VariableSense sense, STEnum.VariableAccessLevel accessLevel)
            : base(stFunctionBlock, name, sense, type, accessLevel)
        {
            MinValue = -128;
            MaxValue = 127;
        }

        /// <summary>
        /// Same lookup rules as WORD.CreateOrGetFromSTFunctionBlockVariables.
        /// </summary>
        public static SINT CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense)
        {
            if (sense == STEnum.VariableSense.Input && stFunctionBlock.DicoInputVariables.ContainsKey(name))
                return stFunctionBlock.DicoInputVariables[name] as SINT;
            else if (sense == STEnum.VariableSense.Output && stFunctionBlock.DicoOutputVariables.ContainsKey(name))
                return stFunctionBlock.DicoOutputVariables[name] as SINT;
            else if ((sense == STEnum.VariableSense.Internal || sense == STEnum.VariableSense.None) && stFunctionBlock.DicoInternalVariables.ContainsKey(name))
                return stFunctionBlock.DicoInternalVariables[name] as SINT;
            return new SINT(stFunctionBlock, name, STDataType.TypeSint, sense, STEnum.VariableAccessLevel.Local);
        }

        /// <summary>
        /// Puts input "value" in the variable "value"; return error or ok (true if ok).
        /// </summary>
        /// <param name="value">value is a string (to have the exact container of all values).</param>
        /// <returns>ok or not ok</returns>
        public SomeEnum.SetValueCode Set(string value)
        {
            // The range check comes from SByte itself, not from MinValue/MaxValue. "128" or "-129"
            // throws OverflowException, and null or non-numeric text also throws. Value is
            // assigned only after a successful parse, so it stays unchanged on any failure.
            try
            {
                Value = SByte.Parse(value);
                return SomeEnum.SetValueCode.Ok;
            }
            catch (Exception)
            {
                return SomeEnum.SetValueCode.BadArgument;
            }
        }

        /// <summary>
        /// Returns the current value as a string (to have the exact container of all values).
        /// </summary>
        /// <returns>a string containing the value of the variable</returns>
        public string Get()
        {
            return Value.ToString(CompasStaticVars.TheCultureInfo);
        }

        public object GetObj()
        {
            return Value;
        }
    }

    /// <summary>
    /// Interpreter variable holding an unsigned 64-bit value.
    /// </summary>
    public class LWORD : STVariable
    {
        public readonly UInt64 MinValue;
        public readonly UInt64 MaxValue;
        public UInt64 Value = 0;
        private LWORD(STFunctionBlock stFunctionBlock, string name, STDataType type, STEnum.VariableSense sense, STEnum.VariableAccessLevel accessLevel)
            : base(stFunctionBlock, name, sense, type, accessLevel)
        {
            MinValue = 0;
            // Equals UInt64.MaxValue, 18446744073709551615, so the whole type range is accepted.
            MaxValue = 0xffffffffffffffff;
        }

        /// <summary>
        /// Same lookup rules as WORD.CreateOrGetFromSTFunctionBlockVariables.
        /// </summary>
        public static LWORD CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense)
        {
            if (sense == STEnum.VariableSense.Input && stFunctionBlock.DicoInputVariables.ContainsKey(name))
                return stFunctionBlock.DicoInputVariables[name] as LWORD;
            else if (sense == STEnum.VariableSense.Output && stFunctionBlock.DicoOutputVariables.ContainsKey(name))
                return stFunctionBlock.DicoOutputVariables[name] as LWORD;
            else if ((sense == STEnum.VariableSense.Internal || sense == STEnum.VariableSense.None) && stFunctionBlock.DicoInternalVariables.ContainsKey(name))
                return stFunctionBlock.DicoInternalVariables[name] as LWORD;
            return new LWORD(stFunctionBlock, name, STDataType.TypeLword, sense, STEnum.VariableAccessLevel.Local);
        }

        /// <summary>
        /// Puts input "value" in the variable "value"; return error or ok (true if ok).
        /// </summary>
        /// <param name="value">value is a string (to have the exact container of all values).</param>
        /// <returns>ok or not ok</returns>
        public SomeEnum.SetValueCode Set(string value)
        {
            // UInt64.Parse throws on "-1" or on anything above 18446744073709551615. Every failure
            // maps to BadArgument, and Value keeps its previous content.
            try
            {
                Value = UInt64.Parse(value);
                return SomeEnum.SetValueCode.Ok;
            }
            catch (Exception)
            {
                return SomeEnum.SetValueCode.BadArgument;
            }
        }

        /// <summary>
        /// Returns the current value as a string (to have the exact container of all values).
        /// </summary>
        /// <returns>a string containing the value of the variable</returns>
        public string Get()
        {
            return Value.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// Boxes a UInt64, so a caller must unbox to exactly that type.
        /// </summary>
        public object GetObj()
        {
            return Value;
        }
    }
}
