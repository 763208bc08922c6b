using System;
using ZalmeMex.Elements;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    /// <summary>
    /// A variable declared in a function block; its value lives in the typed subclass (BOOL, UINT,
    /// REAL...) and is read and written as text through its data type.
    /// </summary>
    public class STVariable
    {
        public readonly STFunctionBlock StFunctionBlock;
        public readonly string Name;
        public readonly STEnum.VariableSense Sense;
        public readonly STDataType Type;
        public readonly STEnum.VariableAccessLevel AccessLevel;

        protected STVariable(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense, STDataType type, STEnum.VariableAccessLevel accessLevel)
        {
            StFunctionBlock = stFunctionBlock;
            Name = name;
            Sense = sense;
            Type = type;
            AccessLevel = accessLevel;
        }

        /// <summary>
        /// Reads the end of the declaration, after its data type: an optional ":= initial value",
        /// up to the ";". The variable is added to its function block before the initial value is
        /// set; a value its type refuses throws.
        /// </summary>
        public void ParseDeclaration(STExtractor wExtractor)
        {
            StFunctionBlock.AddVariable(this);
            string initialValue = null;
            bool assignment = false;
            while (wExtractor.Read())
            {
                StFunctionBlock.StInterpreter.Archive(wExtractor);
                if (STDelimiter.GetDelimiterOfType(wExtractor.Word) == STDelimiter.Semicolon)
                    break;
                if (wExtractor.Word == ":=")
                    assignment = true;
                else if (assignment)
                    initialValue = (initialValue ?? "") + wExtractor.Word;
            }
            if (initialValue != null && Type.Set(StFunctionBlock, Name, Sense, initialValue) != SomeEnum.SetValueCode.Ok)
                throw new Exception("Bad initial value for " + Name + ": " + initialValue);
        }

        /// <summary>
        /// The value as its type writes it.
        /// </summary>
        public object GetObj()
        {
            return Type.Get(StFunctionBlock, Name, Sense);
        }
    }
}
