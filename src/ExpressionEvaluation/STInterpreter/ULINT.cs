/*
 * An unsigned 64-bit variable for the ST interpreter. New instances are obtained only through
 * CreateOrGetFromSTFunctionBlockVariables, which returns the function block's existing variable of
 * that name and sense or builds a new local one. Set parses text into Value and returns
 * BadArgument instead of throwing. Get formats Value in the configured culture, and GetObj returns
 * it boxed.
 */
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
	#region Class

	public class ULINT : STVariable
	{
		#region Private members

		#endregion

		#region Constructors

		private ULINT(STFunctionBlock stFunctionBlock, string name, STDataType type, STEnum.VariableSense sense, STEnum.VariableAccessLevel accessLevel)
			: base(stFunctionBlock, name, sense, type, accessLevel)
		{
			// The range is 0 to 18446744073709551615.
			MinValue = 0;
            MaxValue = ulong.MaxValue;
        }

		#endregion

		#region Properties

        public readonly ulong MinValue;
        public readonly ulong MaxValue;
        public ulong Value;

		#endregion

		#region Methods

		#region Static method(s)

		/// <summary>
		/// Input and Output look only in their own dictionaries, while None and Internal (equal to
		/// Undefined) search the internal ones. An existing variable of another type comes back as
		/// null.
		/// </summary>
		public static ULINT CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense)
		{
			if (sense == STEnum.VariableSense.Input && stFunctionBlock.DicoInputVariables.ContainsKey(name))
			    return stFunctionBlock.DicoInputVariables[name] as ULINT;
			if (sense == STEnum.VariableSense.Output && stFunctionBlock.DicoOutputVariables.ContainsKey(name))
                return stFunctionBlock.DicoOutputVariables[name] as ULINT;
			if ((sense == STEnum.VariableSense.Internal || sense == STEnum.VariableSense.None) && stFunctionBlock.DicoInternalVariables.ContainsKey(name))
                return stFunctionBlock.DicoInternalVariables[name] as ULINT;
			return new ULINT(stFunctionBlock, name, STDataType.TypeUlint, sense, STEnum.VariableAccessLevel.Local);
		}

		#endregion

		#region Other method(s)

        public SomeEnum.SetValueCode Set(string value)
        {
            try
            {
                // Text such as "-1", or a value above ulong.MaxValue, makes ulong.Parse throw, so
                // the method returns BadArgument and Value is left as it was.
                Value = ulong.Parse(value);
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
        /// The ulong is returned boxed, and this member hides the base GetObj.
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
