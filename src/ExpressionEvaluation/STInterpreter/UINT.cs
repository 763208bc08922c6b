/*
 * ST-interpreter variable of type UINT, held as a 16-bit unsigned value with the full range
 * 0–65535. The factory returns an existing variable of the same name from the dictionary matching
 * the sense (Internal and None share one), or else constructs a new local variable. Set parses
 * text with that range and reports Ok or BadArgument. Get formats the value with the shared
 * culture, and GetObj returns it boxed.
 */
#region

using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Elements;
using ZalmeMex.ExpressionEvaluation.STInterpreter;
using ZalmeMex.Monitoring;

#endregion

namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
  public class UINT : STVariable
  {
    public readonly ushort MinValue;
    public readonly ushort MaxValue;
    public ushort Value;

    private UINT(STFunctionBlock stFunctionBlock, string name, STDataType type, STEnum.VariableSense sense,
      STEnum.VariableAccessLevel accessLevel)
      : base(stFunctionBlock, name, sense, type, accessLevel)
    {
      MinValue = ushort.MinValue;
      MaxValue = ushort.MaxValue;
    }

    public static UINT CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, string name,
      STEnum.VariableSense sense)
    {
      // An existing entry of another type under this name makes the "as" cast return null.
      if (sense == STEnum.VariableSense.Input && stFunctionBlock.DicoInputVariables.ContainsKey(name))
        return stFunctionBlock.DicoInputVariables[name] as UINT;
      if (sense == STEnum.VariableSense.Output && stFunctionBlock.DicoOutputVariables.ContainsKey(name))
        return stFunctionBlock.DicoOutputVariables[name] as UINT;
      if ((sense == STEnum.VariableSense.Internal || sense == STEnum.VariableSense.None) && stFunctionBlock.DicoInternalVariables.ContainsKey(name))
        return stFunctionBlock.DicoInternalVariables[name] as UINT;

      return new UINT(stFunctionBlock, name, STDataType.TypeUint, sense,
        STEnum.VariableAccessLevel.Local);
    }

    public SetValueCode Set(string value)
    {
      // The bounds passed are the full ushort range, so the range check is the only limit the
      // helper gets.
      if (SomeFunctions.TryParseAndWriteUShort(value, ref Value, MinValue, MaxValue))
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
