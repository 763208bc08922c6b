/*
 * Holds an unsigned 32-bit interpreter variable whose range is fixed at 0 to UInt32.MaxValue by
 * the private constructor, so instances come only from CreateOrGetFromSTFunctionBlockVariables.
 * Set parses text into Value and returns Ok or BadArgument; Get formats it with the program's
 * culture and GetObj returns it boxed.
 */
namespace ZalmeMex.ExpressionEvaluation.STInterpreter
{
  using System;
  using ZalmeMex.Elements;
  using ZalmeMex.Monitoring;

  public class UDINT : STVariable
  {
    public readonly uint MinValue;
    public readonly uint MaxValue;
    public uint Value;

    private UDINT(STFunctionBlock stFunctionBlock, string name, STDataType type, STEnum.VariableSense sense, STEnum.VariableAccessLevel accessLevel) : base(stFunctionBlock, name, sense, type, accessLevel)
    {
      this.MinValue = 0;
      this.MaxValue = UInt32.MaxValue;
    }

    /// <summary>
    /// Searches only the block dictionary that matches sense, with Internal and None sharing the
    /// internal one; a found name of another type yields null through as, and a missing name yields
    /// a new Local variable.
    /// </summary>
    public static UDINT CreateOrGetFromSTFunctionBlockVariables(STFunctionBlock stFunctionBlock, string name, STEnum.VariableSense sense)
    {
      if ((sense == STEnum.VariableSense.Input) && (stFunctionBlock.DicoInputVariables.ContainsKey(name)))
      {
        return stFunctionBlock.DicoInputVariables[name] as UDINT;
      }
      else if ((sense == STEnum.VariableSense.Output) && (stFunctionBlock.DicoOutputVariables.ContainsKey(name)))
      {
        return stFunctionBlock.DicoOutputVariables[name] as UDINT;
      }
      else if ((sense == STEnum.VariableSense.Internal || sense == STEnum.VariableSense.None) && (stFunctionBlock.DicoInternalVariables.ContainsKey(name)))
      {
        return stFunctionBlock.DicoInternalVariables[name] as UDINT;
      }
      else
      {
        return new UDINT(stFunctionBlock, name, STDataType.TypeUdint, sense, STEnum.VariableAccessLevel.Local);
      }
    }
    public SomeEnum.SetValueCode Set(string value)
    {
      if (SomeFunctions.TryParseAndWriteUInt(value, ref Value, this.MinValue, this.MaxValue))
        return SomeEnum.SetValueCode.Ok;
      else
        return SomeEnum.SetValueCode.BadArgument;
    }
    public string Get()
    {
      return Value.ToString(CompasStaticVars.TheCultureInfo);
    }
    public object GetObj()
    {
      return this.Value;
    }
  }
}
