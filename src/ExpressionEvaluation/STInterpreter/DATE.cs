/*
 * ST-interpreter variable of date type, stored as an unsigned 32-bit number over the full uint
 * range. The factory reuses a variable of the same name from the function block's input, output or
 * internal dictionary, chosen by the sense, and otherwise builds a new local one. Set parses text
 * into Value within the range. Get formats Value with the shared culture, and GetObj returns it
 * boxed.
 */
#region

using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Elements;
using ZalmeMex.ExpressionEvaluation.STInterpreter;
using ZalmeMex.Monitoring;
#endregion

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
  public class DATE : STVariable
    {
      public readonly uint MinValue;
      public readonly uint MaxValue;
      public uint Value;

      private DATE(STFunctionBlock stFunctionBlock, string name, STDataType type, STEnum.VariableSense sense,
        STEnum.VariableAccessLevel accessLevel)
        : base(stFunctionBlock, name, sense, type, accessLevel)
      {
        MinValue = uint.MinValue;
        MaxValue = uint.MaxValue;
      }

      public static DATE CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, string name,
        STEnum.VariableSense sense)
      {
        // If a variable with this name exists but is of another type, the "as" cast yields null
        // instead of creating a new DATE.
        if (sense == STEnum.VariableSense.Input && stFunctionBlock.DicoInputVariables.ContainsKey(name))
          return stFunctionBlock.DicoInputVariables[name] as DATE;
        if (sense == STEnum.VariableSense.Output && stFunctionBlock.DicoOutputVariables.ContainsKey(name))
          return stFunctionBlock.DicoOutputVariables[name] as DATE;
        // The Internal and None senses both look in the internal-variable dictionary.
        if ((sense == STEnum.VariableSense.Internal || sense == STEnum.VariableSense.None) && stFunctionBlock.DicoInternalVariables.ContainsKey(name))
          return stFunctionBlock.DicoInternalVariables[name] as DATE;

        // Any other sense, or a name not found in the matching dictionary, gets a fresh local
        // variable.
        return new DATE(stFunctionBlock, name, STDataType.TypeDate, sense,
          STEnum.VariableAccessLevel.Local);
      }

      /// <summary>
      /// Parsing is delegated to the helper with the full uint range; a false result is reported as
      /// BadArgument.
      /// </summary>
      public SetValueCode Set(string value)
      {
        if (SomeFunctions.TryParseAndWriteUInt(value, ref Value, MinValue, MaxValue))
          return SetValueCode.Ok;
        return SetValueCode.BadArgument;
      }

      public string Get()
      {
        return Value.ToString(CompasStaticVars.TheCultureInfo);
      }
      public object GetObj()
      {
        return Value;
      }
    }
}
