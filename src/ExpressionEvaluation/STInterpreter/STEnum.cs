/*
 * Holds the enums that classify ST variables by direction and access level. It also maps a
 * variable-block keyword to its direction.
 */
namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
	public class STEnum
	{
		public enum VariableSense
		{
			None,
			Input,
			Output,
			Undefined,
			// Internal variables are kept under Undefined (see STFunctionBlock.AddVariable).
			Internal = Undefined
		}

		public enum VariableAccessLevel
		{
			Local,
			Global,
			Access
		}

		/// <summary>
		/// VarBlock maps to None, the input and output blocks map to Input and Output, and any
		/// other keyword maps to Undefined, which is the same value as Internal.
		/// </summary>
		public static VariableSense STKeywordToVariableSense(STKeyword keyword)
		{
			if(keyword == STKeyword.VarBlock)
				return VariableSense.None;
			if(keyword == STKeyword.VarInputBlock)
				return VariableSense.Input;
			if(keyword == STKeyword.VarOutputBlock)
				return VariableSense.Output;
			return VariableSense.Undefined;
		}
	}
}
