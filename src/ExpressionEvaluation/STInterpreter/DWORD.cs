/*
 * A 32-bit unsigned variable of the ST interpreter. Callers get instances through the factory,
 * which reuses a variable already held by the function block under the same name and sense, or
 * else builds a new one. Set parses text into Value within the full uint range, and Get formats
 * Value with the shared culture.
 */
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;
using System.Runtime.CompilerServices;

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
	public class DWORD : STVariable
	{
		public readonly uint MinValue;

		public readonly uint MaxValue;

		public uint Value;

		/// <summary>
		/// The constructor is private, so new instances only come from
		/// CreateOrGetFromSTFunctionBlockVariables.
		/// </summary>
		private DWORD(STFunctionBlock stFunctionBlock, string name, STDataType type, STEnum.VariableSense sense, STEnum.VariableAccessLevel accessLevel) : base(stFunctionBlock, name, sense, type, accessLevel)
		{
			MinValue = 0u;
			MaxValue = uint.MaxValue;
		}

		public static DWORD CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense)
		{
			if (sense == STEnum.VariableSense.Input && stFunctionBlock.DicoInputVariables.ContainsKey(name))
			{
				// The "as" cast yields null when the existing variable with this name is of
				// another type.
				return stFunctionBlock.DicoInputVariables[name] as DWORD;
			}
			if (sense == STEnum.VariableSense.Output && stFunctionBlock.DicoOutputVariables.ContainsKey(name))
			{
				return stFunctionBlock.DicoOutputVariables[name] as DWORD;
			}
			// A sense of None is looked up among the internal variables.
			if ((sense == STEnum.VariableSense.Internal || sense == STEnum.VariableSense.None) && stFunctionBlock.DicoInternalVariables.ContainsKey(name))
			{
				return stFunctionBlock.DicoInternalVariables[name] as DWORD;
			}
			// A new variable always gets Local access, whatever its sense.
			return new DWORD(stFunctionBlock, name, STDataType.TypeDword, sense, STEnum.VariableAccessLevel.Local);
		}

		public SomeEnum.SetValueCode Set(string value)
		{
			// Returns BadArgument whenever the helper reports that the text did not parse or fell
			// outside MinValue..MaxValue.
			if (SomeFunctions.TryParseAndWriteUInt(value, ref Value, MinValue, MaxValue))
			{
				return SomeEnum.SetValueCode.Ok;
			}
			return SomeEnum.SetValueCode.BadArgument;
		}

		public string Get()
		{
			return Value.ToString(CompasStaticVars.TheCultureInfo);
		}

		/// <summary>
		/// "new" hides the base GetObj, so this version, which returns the boxed uint, runs only
		/// when it is called through a DWORD reference.
		/// </summary>
		public new object GetObj()
		{
			return Value;
		}
	}
}
