using System.Collections.Generic;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.EquipmentBase;

/// <summary>
/// Controller-defined alarm entry linked to an equipment; at most 30 per equipment.
/// </summary>
public class LinkablePlcAlarm : LinkableCollection
{
    public const int MaxPlcByEqu = 30;
    public readonly uint Id;

    private ExpressionEvalEqu evalAl;

    /// <summary>
    /// The PLC alarm number id (from 1) of the equipment that plcInfo describes, grouped under PLC / Alarm id.
    /// </summary>
    public LinkablePlcAlarm(uint id, EquPlcInfo plcInfo)
        : base(CStrGeneric.Plc, StrPtrWithParams.New(CStrGeneric.AlarmX, id))
    {
        Id = id;
        evalAl = new ExpressionEvalEqu(plcInfo.Equip);
    }
}

/// <summary>
/// Controller-defined data entry whose value comes from an expression; at most 30 per equipment.
/// </summary>
public class LinkablePlcData : LinkableCollection
{
    public const int MaxPlcByEqu = 30;

    public readonly uint Id;
    private readonly ExpressionEvalEqu evalD1;
    private EntStringCfWithTriggerAndValidation EntUnit;
    private ElementData _edPlc;

    /// <summary>
    /// The PLC data number id (from 1) of the equipment that plcInfo describes, grouped under PLC / Data id; its value
    /// is computed by the equipment's expression evaluator.
    /// </summary>
    public LinkablePlcData(uint id, EquPlcInfo plcInfo)
        : base(CStrGeneric.Plc, StrPtrWithParams.New(CStrGeneric.DataX, id))
    {
        Id = id;
        evalD1 = new ExpressionEvalEqu(plcInfo.Equip);
    }

    /// <summary>
    /// Refuses unit text that Unit.FromString cannot parse, before it is stored.
    /// </summary>
    private SomeEnum.SetValueCode PreCheckUnit(string newValue)
    {
        if(Unit.FromString(newValue, out _) == false)
        {
            return SomeEnum.SetValueCode.BadArgument;
        }

        return SomeEnum.SetValueCode.Ok;
    }

    private void OnUnitChange()
    {
        // An empty or unparsable unit falls back to Unit.plc.
        if(EntUnit.Value != "" &&
           Unit.FromString(EntUnit.Value, out var un))
        {
            _edPlc.Unit = un;
        }
        else
        {
            _edPlc.Unit = Unit.plc;
        }
    }

    private object GetPlcValue() => evalD1.GetFloatFromEval();

    private string GetPlcName() => _edPlc.NamePtr.Str;

    private SomeEnum.SetValueCode SetPlcName(string value)
    {
        _edPlc.NamePtr = StrPtr.GetUpdatedIfDifferent(value, _edPlc.NamePtr);
        return SomeEnum.SetValueCode.Ok;
    }
}
