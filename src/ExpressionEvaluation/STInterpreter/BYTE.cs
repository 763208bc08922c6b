/*
 * Byte-typed variable for the ST interpreter, holding values from 0 to 255. A factory returns a
 * variable of that name already declared in the function block or creates a new local one, and Set
 * and Get convert the value to and from text.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    public class BYTE : STVariable
    {
        public readonly byte MinValue;
        public readonly byte MaxValue;

        public byte Value;

        private BYTE(STFunctionBlock stFunctionBlock, String name, STDataType type, STEnum.VariableSense sense, STEnum.VariableAccessLevel accessLevel) :
            base(stFunctionBlock, name, sense, type, accessLevel)
        {
            MinValue = 0;
            MaxValue = 255;
        }

        /// <summary>
        /// Looks only in the dictionary that matches sense, and Internal and None share the
        /// internal dictionary. If the name exists but holds another variable type, the "as" cast
        /// returns null instead of creating a BYTE.
        /// </summary>
        public static BYTE CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, String name,
            STEnum.VariableSense sense)
        {
            if (sense == STEnum.VariableSense.Input && stFunctionBlock.DicoInputVariables.ContainsKey(name))
            {
                return stFunctionBlock.DicoInputVariables[name] as BYTE;
            }
            if (sense == STEnum.VariableSense.Output && stFunctionBlock.DicoOutputVariables.ContainsKey(name))
            {
                return stFunctionBlock.DicoOutputVariables[name] as BYTE;
            }
            if ((sense == STEnum.VariableSense.Internal || sense == STEnum.VariableSense.None) && stFunctionBlock.DicoInternalVariables.ContainsKey(name))
            {
                return stFunctionBlock.DicoInternalVariables[name] as BYTE;
            }

            // No existing variable was found, so a new BYTE is created with Local access.
            return new BYTE(stFunctionBlock, name, STDataType.TypeByte, sense, STEnum.VariableAccessLevel.Local);
        }

        /// <summary>
        /// Byte.Parse rejects anything outside 0 to 255, such as "256" or "-1", as well as null and
        /// non-numeric text. Any failure returns BadArgument and leaves Value unchanged.
        /// </summary>
        public SomeEnum.SetValueCode Set(String value)
        {
            try
            {
                Value = Byte.Parse(value);
                return SomeEnum.SetValueCode.Ok;
            }
            catch (Exception)
            {
                return SomeEnum.SetValueCode.BadArgument;
            }
        }

        public String Get()
        {
            return Value.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// Returns the byte boxed as an object.
        /// </summary>
        public Object GetObj()
        {
            return Value;
        }
    }
}
