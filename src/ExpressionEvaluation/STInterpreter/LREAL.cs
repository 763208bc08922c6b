/*
 * A double-precision variable for the ST interpreter. New instances are obtained only through
 * CreateOrGetFromSTFunctionBlockVariables, which returns the function block's existing variable of
 * that name and sense or builds a new local one. Set parses text into Value and reports failure as
 * a code rather than an exception. Get and GetObj read the same Value back.
 */
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
	#region Class

	public class LREAL : STVariable
	{
		#region Private members

		#endregion

		#region Constructors

		private LREAL(STFunctionBlock stFunctionBlock, string name, STDataType type, STEnum.VariableSense sense, STEnum.VariableAccessLevel accessLevel)
			: base(stFunctionBlock, name, sense, type, accessLevel)
		{
			// The allowed range is the whole double range.
			MinValue = double.MinValue;
			MaxValue = double.MaxValue;
		}

		#endregion

		#region Properties

        public readonly double MinValue;
        public readonly double MaxValue;
        public double Value;

		#endregion

		#region Methods

		#region Static method(s)

		/// <summary>
		/// Each sense is looked up only in its own dictionary. Internal and Undefined share one
		/// value, so both, like None, search the internal variables. If a match has another type,
		/// the as cast returns null rather than a new variable.
		/// </summary>
		public static LREAL CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense)
		{
            if(sense == STEnum.VariableSense.Input && stFunctionBlock.DicoInputVariables.ContainsKey(name))
                return stFunctionBlock.DicoInputVariables[name] as LREAL;
            if (sense == STEnum.VariableSense.Output && stFunctionBlock.DicoOutputVariables.ContainsKey(name))
                return stFunctionBlock.DicoOutputVariables[name] as LREAL;
			if ((sense == STEnum.VariableSense.Internal || sense == STEnum.VariableSense.None) && stFunctionBlock.DicoInternalVariables.ContainsKey(name))
                return stFunctionBlock.DicoInternalVariables[name] as LREAL;
			return new LREAL(stFunctionBlock, name, STDataType.TypeLreal, sense, STEnum.VariableAccessLevel.Local);
		}

		#endregion

		#region Other method(s)

        public SomeEnum.SetValueCode Set(string value)
        {
            try
            {
                // No format provider is passed, so the text is parsed with the thread's current
                // culture. On any exception Value keeps its old content.
                Value = double.Parse(value);
                return SomeEnum.SetValueCode.Ok;
            }
            catch (System.Exception)
            {
                return SomeEnum.SetValueCode.BadArgument;
            }
        }

		public string Get()
        {
            return Value.ToString(CompasStaticVars.TheCultureInfo);
        }

        /// <summary>
        /// Because this hides the base member with new, a call made through an STVariable reference
        /// does not reach it.
        /// </summary>
        public new object GetObj()
        {
            return Value;
        }
		
		#endregion

		#endregion
	}

	#endregion
}
