namespace ZalmeMex.PLC
{
  using System ;
  using ZalmeMex.Equipments ;
  using ZalmeMex.ExpressionEvaluation ;
  using ZalmeMex.Elements ;
  using ZalmeMex.Entry ;
  using ZalmeMex.Strings ;

  public static class EquipmentPlc
  {
    #region /** Validité des alarmes et des données des PLCs */

    // Permet de vérifier qu'un nombre de PLC par équipement n'est pas dépassé.
    public const int MaxPlcByEqu = 30;

    /// <summary>
    /// This method is used to create the configuration of a PLC available for an equipment,
    /// as well as the data corresponding. The number of PLC is defined by MaxPlcByEqu.
    /// For the PLC, two configurations elements with number respectivly id = (i-1)*10 + 1301 and id = (i-1)*10 + 1302
    /// are created. These configurations are uses as the name of the PLC data and
    /// the mathematical expression of this PLC data. Finally, an element containing the information about the PLC data is defined
    /// by (i-1) + 351.
    /// </summary>
    /// <param name="equ">The equiment on wich all the configuration shall be added</param>
    /// <param name="i">The PLC number on which it must be executed</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void AddStandardEquipmentPlcDataWithConfig(Equipment equ, uint i)
    {
      if ((i < 0) || (i > MaxPlcByEqu)) return;
      // This one evaluator is shared: the expression config below writes into it, and the data
      // element reads its string and float results from it.
      var evalD1 = new ExpressionEvalEqu(equ);
      // A slot that already has its data element is left untouched, so calling this again for the
      // same i adds no duplicate configuration.
      if (equ.TableData.Contains(351 + (i - 1))) return;

      // For example, i = 3 gives data element 353 and configs 1321 and 1322. The config ids step
      // by 10 per slot, while the element ids step by 1.
      var edPlc1 = new ElementData(equ, (uint)(351 + (i - 1)), StrPtrWithParams.New(CStr.Gen.PLCDataX, i), CStr.Gen.Plc, CStr.Gen.Empty, SomeEnum.Unit.plc,
                                   evalD1.GetStringFromEval, () => evalD1.GetFloatFromEval(),
                                   RecordMode.DisabledByDefault,
                                   "This is a PLC data defined by the user. The data is defined by the 'PLC Data Name' and the 'PLC Data Mathematical Expression' configuration elements.");

      new ElementConfig(equ, (uint)(1301 + ((i - 1) * 10)), StrPtrWithParams.New(CStr.Gen.PLCDataXName, i), CStr.Gen.Plc, CStr.Gen.Empty, SomeEnum.Unit.NoneString,
                        () => edPlc1.NamePtr.Str,
                        value =>
                        {
                          // Editing the name config renames the data element itself. The existing
                          // pointer is kept when the text is unchanged.
                          edPlc1.NamePtr = StrPtr.GetUpdatedIfDifferent(value, edPlc1.NamePtr);
                          return SomeEnum.SetValueCode.Ok;
                        },
                        "This is the name of the user defined PLC Data", "");

      new ElementConfig(equ, (uint)(1302 + ((i - 1) * 10)), StrPtrWithParams.New(CStr.Gen.PLCDataXMathematicalExpression, i), CStr.Gen.Plc, CStr.Gen.Empty, SomeEnum.Unit.NoneString,
                        evalD1,
                        "This is the mathematical expression of the data. The syntax for writting mathematical expression is described in the PLC chapter. The PLC data element is the result of the calculation.");

    }
    /// <summary>
    /// This method is used to create the configuration of a PLC available for an equipment, as well as the alarm corresponding.
    /// The number of PLC is defined by MaxPlcByEqu.
    /// For the PLC, two configurations elements with number respectivly id = (i-1)*10 + 1001 and id = (i-1)*10 + 1002
    /// are created. These configurations are uses as the name of the PLC alarm and
    /// the condition of this PLC alarm. Finally, an element containing the information about the alarm is defined
    /// by (i-1) + 101.
    /// </summary>
    /// <param name="equ">The equipment on which all the configuration shall be added</param>
    /// <param name="i">The PLC number on wich it must be executed</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public static void AddStandardEquipmentPlcAlarmWithConfig(Equipment equ, uint i)
    {
      if ((i < 0) || (i > MaxPlcByEqu)) return;
      // The condition config below and the alarm share this evaluator, so the alarm's boolean
      // result always follows the stored condition.
      var evalD1 = new ExpressionEvalEqu(equ);
      // An alarm slot that already exists is skipped, so the name and condition configs are
      // created once per slot.
      if (equ.TableAlarm.Contains(101 + (i - 1))) return;

      // For example, i = 3 gives alarm 103 and configs 1021 and 1022. The alarm and data slots use
      // separate id ranges, so the same i can hold both.
      var newEa = new ElementAlarm(
                                   equ, (uint)(101 + (i - 1)),
                                   StrPtrWithParams.New(CStr.Gen.PLCAlarmX, i),
                                   CStr.Gen.Plc, CStr.Gen.Empty,
                                   SomeEnum.SeverityType.None,
                                   0, // AlarmSetDelay,
                                   evalD1.GetBoolFromEval,
                                   "This is a PLC alarm defined by the user. The alarm is defined by the 'PLC Alarm Name' and the 'PLC Alarm Boolean Condition' configuration elements.")
      {Fixing = "!!This alarm is specific to the system configuration!! -> check the specified condition"} ;

      new ElementConfig(equ, (uint)(1001 + ((i - 1) * 10)), StrPtrWithParams.New(CStr.Gen.PLCAlarmXName, i), CStr.Gen.Plc, CStr.Gen.Empty, SomeEnum.Unit.None,
                        () => newEa.NamePtr.Str,
                        value =>
                        {
                          // Editing the name config renames the alarm itself. The existing pointer
                          // is kept when the text is unchanged.
                          newEa.NamePtr = StrPtr.GetUpdatedIfDifferent(value, newEa.NamePtr);
                          return SomeEnum.SetValueCode.Ok;
                        },
                        "This is the name of the user defined PLC Alarm", "");

      new ElementConfig(equ, (uint)(1002 + ((i - 1) * 10)), StrPtrWithParams.New(CStr.Gen.PLCAlarmXBooleanExpression, i), CStr.Gen.Plc, CStr.Gen.Empty, SomeEnum.Unit.None,
                        evalD1,
                        "This is the boolean expression of the alarm. When the expression calculation is true, the alarm is set (after the alarm set delay). When the expression calculation is false, the alarm is cleared (after the clear delay). The syntax for writting boolean expression isdescribed in the PLC chapter");


    }
  }
  #endregion

}
