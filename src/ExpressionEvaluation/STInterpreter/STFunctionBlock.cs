/*
 * Represents one structured-text function block with its variables kept in three name-keyed
 * dictionaries by sense (input, output, internal). ParseDeclaration walks the block's words from
 * an STExtractor, archiving each one through the interpreter. It creates a variable for each
 * identifier in a VAR, VAR_INPUT or VAR_OUTPUT section and lets that variable parse the rest of
 * its declaration. The first keyword or identifier found outside those sections is taken as the
 * start of the instructions: its line is recorded and parsing stops.
 */
using System;
using System.Collections.Generic;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
    public class STFunctionBlock
    {
        public string Name;
        public uint HeaderAddress;
        public uint FirstInstructionAddress;
        public Dictionary<string, STVariable> DicoInternalVariables;
        public Dictionary<string, STVariable> DicoInputVariables;
        public Dictionary<string, STVariable> DicoOutputVariables;
        public STInterpreter StInterpreter;

        /// <summary>
        /// The block registers itself in the list it is given, if any, before its fields are set,
        /// so it is already listed while the constructor is still running.
        /// </summary>
        public STFunctionBlock(STInterpreter stInterpreter, List<STFunctionBlock> listOfFunctionBlocks, string name, uint address)
        {
            StInterpreter = stInterpreter;
            if (listOfFunctionBlocks != null)
                listOfFunctionBlocks.Add(this);
            Name = name;
            HeaderAddress = address;
            DicoInternalVariables = new Dictionary<string, STVariable>();
            DicoInputVariables = new Dictionary<string, STVariable>();
            DicoOutputVariables = new Dictionary<string, STVariable>();
        }

        /// <summary>
        /// A null variable is ignored. Names must be unique only within one dictionary, so the same
        /// name can be both an input and an output. A duplicate name throws "Variable already
        /// declared", and any sense other than Input, Output, Undefined or None throws.
        /// </summary>
        public void AddVariable(STVariable variable)
        {
            if (variable == null)
                return;
            if (variable.Sense == STEnum.VariableSense.Input)
            {
                if (!DicoInputVariables.ContainsKey(variable.Name))
                    DicoInputVariables.Add(variable.Name, variable);
                else
                    throw new Exception("Variable already declared");
            }
            else if (variable.Sense == STEnum.VariableSense.Output)
            {
                if (!DicoOutputVariables.ContainsKey(variable.Name))
                    DicoOutputVariables.Add(variable.Name, variable);
                else
                    throw new Exception("Variable already declared");
            }
            else if (variable.Sense == STEnum.VariableSense.Undefined || variable.Sense == STEnum.VariableSense.None)
            {
                if (!DicoInternalVariables.ContainsKey(variable.Name))
                    DicoInternalVariables.Add(variable.Name, variable);
                else
                    throw new Exception("Variable already declared");
            }
            else
                throw new Exception("Variable sense unspecified");
        }

        public void ParseDeclaration(STExtractor wExtractor)
        {
            // Configures the extractor before the first Read.
            wExtractor.DisplayNonPrintStrings = false;
            while (wExtractor.Read())
            {
                StInterpreter.Archive(wExtractor);
                // Only the three VAR section keywords open a declaration section; other words are
                // handled by the branch below.
                STKeyword keywordOfType = STKeyword.GetKeywordOfType(wExtractor.Word);
                if (keywordOfType == STKeyword.VarBlock || keywordOfType == STKeyword.VarInputBlock || keywordOfType == STKeyword.VarOutputBlock)
                {
                    while (wExtractor.Read())
                    {
                        StInterpreter.Archive(wExtractor);
                        // END_VAR closes the section and returns to the outer loop, which resumes
                        // looking for another section or the first instruction.
                        if (STKeyword.GetKeywordOfType(wExtractor.Word) != STKeyword.EndVarBlock)
                        {
                            string identifierOfType = STIdentifier.GetIdentifierOfType(wExtractor.Word);
                            // Words that are not identifiers, such as separators, are skipped.
                            if (identifierOfType != "")
                            {
                                // The section keyword sets the sense; if it maps to Undefined, the
                                // identifier is skipped without creating a variable.
                                var variableSense = STEnum.STKeywordToVariableSense(keywordOfType);
                                if (variableSense != STEnum.VariableSense.Undefined)
                                {
                                    // Words are read and archived until one names a data type; the
                                    // variable is created or fetched for it, parses the remainder
                                    // of its own declaration from the same extractor, and the loop
                                    // then goes back to the section.
                                    while (wExtractor.Read())
                                    {
                                        StInterpreter.Archive(wExtractor);
                                        STDataType dataTypeOfType = STDataType.GetDataTypeOfType(wExtractor.Word);
                                        if (dataTypeOfType != null)
                                        {
                                            var stVariable = dataTypeOfType.CreateOrGet(this, identifierOfType, variableSense, dataTypeOfType, STEnum.VariableAccessLevel.Local);
                                            stVariable.ParseDeclaration(wExtractor);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                            break;
                    }
                }
                else if (keywordOfType != null || STIdentifier.GetIdentifierOfType(wExtractor.Word) != "")
                {
                    FirstInstructionAddress = wExtractor.LineNumber;
                    break;
                }
            }
        }
    }
}
