/*
 * Models an ST REAL variable that holds a float for the interpreter.
 * CreateOrGetFromSTFunctionBlockVariables returns the block's existing variable of that name from
 * the dictionary that matches its sense, or else a new local REAL. Set and Get convert the value
 * to and from text.
 */
using System;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    public class REAL : STVariable
    {
        public readonly float MinValue;
        public readonly float MaxValue;
        public float Value;

        private REAL(STFunctionBlock stFunctionBlock, string name, STDataType type, STEnum.VariableSense sense, STEnum.VariableAccessLevel accessLevel)
            : base(stFunctionBlock, name, sense, type, accessLevel)
        {
            // The allowed range is the full float range.
            MinValue = Single.MinValue;
            MaxValue = Single.MaxValue;
        }

        public static REAL CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense)
        {
            if (sense == STEnum.VariableSense.Input && stFunctionBlock.DicoInputVariables.ContainsKey(name))
            {
                return stFunctionBlock.DicoInputVariables[name] as REAL;
            }

            if (sense == STEnum.VariableSense.Output && stFunctionBlock.DicoOutputVariables.ContainsKey(name))
            {
                return stFunctionBlock.DicoOutputVariables[name] as REAL;
            }

            // Internal and None share the internal dictionary. A name found there that holds
            // another variable type gives null through as, not a new REAL.
            if ((sense == STEnum.VariableSense.Internal || sense == STEnum.VariableSense.None) && stFunctionBlock.DicoInternalVariables.ContainsKey(name))
            {
                return stFunctionBlock.DicoInternalVariables[name] as REAL;
            }

            return new REAL(stFunctionBlock, name, STDataType.TypeReal, sense, STEnum.VariableAccessLevel.Local);
        }

        public Elements.SomeEnum.SetValueCode Set(string value)
        {
            try
            {
                // Parses with the thread's current culture, while Get formats with
                // CompasStaticVars.TheCultureInfo. On failure Value keeps its old value and
                // BadArgument is returned.
                Value = float.Parse(value);
                return Elements.SomeEnum.SetValueCode.Ok;
            }
            catch (Exception)
            {
                return Elements.SomeEnum.SetValueCode.BadArgument;
            }
        }

        public string Get()
        {
            return Value.ToString(Monitoring.CompasStaticVars.TheCultureInfo);
        }
        
        public object GetObj()
        {
            return Value;
        }
    }
}
