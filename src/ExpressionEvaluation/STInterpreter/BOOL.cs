/*
 * A boolean variable of the structured-text interpreter that holds a plain bool. It is created or
 * looked up through its function block's variable dictionaries, chosen by the variable's sense,
 * and it is set from and rendered as text.
 */
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    public class BOOL : STVariable
    {
        /// <summary>
        /// Private, so instances come only from CreateOrGetFromSTFunctionBlockVariables.
        /// </summary>
        private BOOL(STFunctionBlock stFunctionBlock, string name, STDataType type, STEnum.VariableSense sense,
            STEnum.VariableAccessLevel accessLevel)
            : base(stFunctionBlock, name, sense, type, accessLevel)
        {
        }
        public bool Value;
        /// <summary>
        /// Input and Output senses look in their own dictionaries, and Undefined or None look among
        /// the internal variables; a name found there is returned, but through "as", so a
        /// same-named variable of another type yields null. Otherwise a new local BOOL of TypeBool
        /// is returned, and it is not added to any dictionary here.
        /// </summary>
        public static BOOL CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense)
        {
            if (sense == STEnum.VariableSense.Input && stFunctionBlock.DicoInputVariables.ContainsKey(name))
                return stFunctionBlock.DicoInputVariables[name] as BOOL;
            if (sense == STEnum.VariableSense.Output && stFunctionBlock.DicoOutputVariables.ContainsKey(name))
                return stFunctionBlock.DicoOutputVariables[name] as BOOL;
            return (sense == STEnum.VariableSense.Undefined || sense == STEnum.VariableSense.None) && stFunctionBlock.DicoInternalVariables.ContainsKey(name) ? stFunctionBlock.DicoInternalVariables[name] as BOOL : new BOOL(stFunctionBlock, name, STDataType.TypeBool, sense, STEnum.VariableAccessLevel.Local);
        }
        /// <summary>
        /// On a parse failure Value keeps its previous content and BadArgument is returned.
        /// </summary>
        public SomeEnum.SetValueCode Set(string value)
        {
            var tryValue = false;
            if (SomeFunctions.TryParseAndWriteBoolean(value, ref tryValue))
            {
                Value = tryValue;
                return SomeEnum.SetValueCode.Ok;
            }
            return SomeEnum.SetValueCode.BadArgument;
        }
        public string Get()
        {
            // Renders the value as "True" or "False".
            return Value.ToString(CompasStaticVars.TheCultureInfo);
        }
        public object GetObj()
        {
            return Value;
        }
    }
}
