/*
 * Evaluates a text expression against live values of a piece of equipment and of other equipment
 * at the same site. PrepareExpressionEval stores the text, collects every name written as @(name),
 * and registers each name in Variables. RefreshVarsExpressionEval then turns each name into a
 * current data, alarm, config or severity value, looked up on the equipment that the name's prefix
 * designates. The Get*FromEval methods repeat that refresh before every evaluation. A failure
 * gives false, NaN or "Error", and exceptions go to the equipment's debug exception list. As an
 * entry, the object shows the expression text and accepts new text through SetFromString.
 */
using System;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Equipments;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;

namespace ZalmeMex.EquipmentBase;

public class ExpressionEvalEqu : ExpressionEval, IEntryW, IEntry
{
    /// <summary>
    /// Anchors every lookup: its globals supply the site and the debug list, and a variable name
    /// with no equipment prefix resolves to this equipment itself.
    /// </summary>
    public readonly Equipments.Equipment RelEquipment;
    public IStrPtr Key { get; set; }

    /// <summary>
    /// An expression of the equipment, empty until set.
    /// </summary>
    public ExpressionEvalEqu(Equipments.Equipment equ) : this(equ, "")
    {
    }

    /// <summary>
    /// The base evaluator gets the raw text and the equipment's globals, but Variables stays
    /// unfilled until PrepareExpressionEval runs.
    /// </summary>
    public ExpressionEvalEqu(Equipments.Equipment equ, string expression) : base(expression, equ.CompasMonitoringGlobals)
    {
        RelEquipment = equ;
    }

    public string ValueString => Expression;

    public object Obj => Expression;

    public Entry.EEntState EntState => Entry.EEntState.Valid;

    /// <summary>
    /// Entry writes use the same parsing and trial evaluation as a direct PrepareExpressionEval
    /// call, so a bad expression is reported as BadArgument.
    /// </summary>
    public SomeEnum.SetValueCode SetFromString(string value)
    {
        return PrepareExpressionEval(value);
    }

    /// <summary>
    /// Example: for "@(s1_da3) &gt; 5", Split('@') gives "" and "(s1_da3) &gt; 5". The ")" sits at
    /// index 7, so Substring(1, 6) yields "s1_da3". Segment 0 comes before any '@' and is skipped.
    /// Segments that don't start with "(" or have no ")" are ignored.
    /// </summary>
    public SomeEnum.SetValueCode PrepareExpressionEval(string expression)
    {
        Expression = expression;
        var vars = expression.Split('@');
        // Clearing drops names from the previous expression. Expression is already replaced at
        // this point, so it holds the new text even when BadArgument is returned.
        Variables.Clear();
        for(var i = 1; i < vars.Length; i++)
        {
            if(vars[i].StartsWith("("))
            {
                var indexEnd = vars[i].IndexOf(")", StringComparison.Ordinal);
                if(indexEnd != -1)
                {
                    SetVariable(vars[i].Substring(1, indexEnd - 1), 5);
                }
            }
        }

        // If any marked name can't be resolved, the expression is rejected without being
        // evaluated.
        if(RefreshVarsExpressionEval() == false)
        {
            return SomeEnum.SetValueCode.BadArgument;
        }

        try
        {
            // A trial evaluation with the resolved values; the result is discarded and only an
            // exception counts, making the text a BadArgument.
            Evaluate();

            return SomeEnum.SetValueCode.Ok;
        }
        catch(Exception ex)
        {
            RelEquipment.CompasMonitoringGlobals.Debug.AddToListExceptions(ex);

            return SomeEnum.SetValueCode.BadArgument;
        }
    }

    private bool RefreshVarsExpressionEval()
    {
        try
        {
            // The names are copied first because the loop below assigns Variables[varName], which
            // must not happen while Variables.Keys is being enumerated.
            var keys = new string[Variables.Keys.Count];
            var i = 0;
            foreach(var key in Variables.Keys)
            {
                keys[i] = key;
                i++;
            }

            foreach(var varName in keys)
            {
                // Each marker is searched case-insensitively anywhere in the name. "da" is found
                // whenever "data" is, and the same holds for "al" in "alarm".
                var indexOfDataWith = varName.IndexOf("data", StringComparison.OrdinalIgnoreCase);
                var indexOfD = varName.IndexOf("da", StringComparison.OrdinalIgnoreCase);

                var indexOfAlarmWith = varName.IndexOf("alarm", StringComparison.OrdinalIgnoreCase);
                var indexOfAl = varName.IndexOf("al", StringComparison.OrdinalIgnoreCase);

                var indexOfConfigWith = varName.IndexOf("config", StringComparison.OrdinalIgnoreCase);
                var indexOfC = varName.IndexOf("cf", StringComparison.OrdinalIgnoreCase);

                var indexOfSeverityLevel = varName.IndexOf("severity_level", StringComparison.OrdinalIgnoreCase);
                var indexOfSeverityType = varName.IndexOf("severity_type", StringComparison.OrdinalIgnoreCase);
                var indexOfCanId = varName.IndexOf("canid", StringComparison.OrdinalIgnoreCase);

                // Names containing none of the markers are left with their registered value and
                // never cause a failure.
                if(indexOfDataWith != -1 || indexOfD != -1 ||
                   indexOfAlarmWith != -1 || indexOfAl != -1 ||
                   indexOfConfigWith != -1 || indexOfC != -1 ||
                   indexOfSeverityLevel != -1 || indexOfSeverityType != -1 || indexOfCanId != -1)
                {
                    //get short equipment
                    var equipmentShort = "";
                    // The equipment prefix is everything before the first marker in the order
                    // data, da, alarm, al, config, cf, severity_level, severity_type. For
                    // "s_bat_da3" the prefix is "s_bat_". A canid name never sets a prefix here,
                    // so it always resolves to RelEquipment.
                    if(indexOfDataWith != -1)
                    {
                        equipmentShort = varName.Substring(0, indexOfDataWith);
                    }
                    else if(indexOfD != -1)
                    {
                        equipmentShort = varName.Substring(0, indexOfD);
                    }
                    else if(indexOfAlarmWith != -1)
                    {
                        equipmentShort = varName.Substring(0, indexOfAlarmWith);
                    }
                    else if(indexOfAl != -1)
                    {
                        equipmentShort = varName.Substring(0, indexOfAl);
                    }
                    else if(indexOfConfigWith != -1)
                    {
                        equipmentShort = varName.Substring(0, indexOfConfigWith);
                    }
                    else if(indexOfC != -1)
                    {
                        equipmentShort = varName.Substring(0, indexOfC);
                    }
                    else if(indexOfSeverityLevel != -1)
                    {
                        equipmentShort = varName.Substring(0, indexOfSeverityLevel);
                    }
                    else if(indexOfSeverityType != -1)
                    {
                        equipmentShort = varName.Substring(0, indexOfSeverityType);
                    }
                    
                    //get equipment
                    Equipments.Equipment relEquipment = null;
                    var site = RelEquipment.CompasMonitoringGlobals.Site;
                    // An empty prefix, as in "@(da3)", means the owning equipment.
                    if(string.IsNullOrEmpty(equipmentShort))
                    {
                        relEquipment = RelEquipment;
                    }
                    else if(Equipments.EquStdInfo.ShortPathIsUnderEnergySystem(equipmentShort))
                    {
                        // Energy-system prefixes are looked up under EnergySystem1 with "es1_"
                        // prepended.
                        relEquipment = site.EnergySystem1.GetSubEquipmentByShort("es1_" + equipmentShort);
                    }
                    else if(equipmentShort.StartsWith("sa"))
                    {
                        // The "sa" test must come before the plain "s" test, or those prefixes
                        // would be looked up without the site qualifier "s{site id}_".
                        relEquipment = site.GetSubEquipmentByShort("s" +
                                                                   RelEquipment.CompasMonitoringGlobals.Site.Id.ToString(CompasStaticVars
                                                                       .TheCultureInfo) + "_" + equipmentShort);
                    }
                    else if(equipmentShort.StartsWith("s_"))
                    {
                        // "s_" is a shorthand for the current site: with site id 2, "s_bat_" is
                        // looked up as "s2_bat_".
                        relEquipment = site.GetSubEquipmentByShort("s" + site.Id + "_" + equipmentShort.Substring(2));
                    }
                    else if(equipmentShort.StartsWith("s"))
                    {
                        // Any other prefix starting with "s" is taken as an already site-qualified
                        // short name.
                        relEquipment = site.GetSubEquipmentByShort(equipmentShort);
                    }
                    else if(equipmentShort.StartsWith("es"))
                    {
                        // Like "sa", an "es" prefix is qualified with the site id formatted in
                        // TheCultureInfo.
                        relEquipment = RelEquipment.CompasMonitoringGlobals.Site.GetSubEquipmentByShort("s" +
                            site.Id.ToString(CompasStaticVars
                                .TheCultureInfo) + "_" + equipmentShort);
                    }

                    var id = 0u;
                    // An unknown prefix or a failed lookup leaves relEquipment null, and the whole
                    // refresh fails rather than evaluating with a stale value.
                    if(relEquipment == null) return false;
                    if(indexOfDataWith != -1 || indexOfD != -1)
                    {
                        //check data
                        var str = indexOfDataWith != -1
                            ? varName.Substring(indexOfDataWith + "data".Length)
                            : varName.Substring(indexOfD + "da".Length);
                        // The text after the marker must parse as an id within the limits 1 and
                        // 5000. For "s1_da3" that text is "3".
                        if(SomeFunctions.TryParseAndWriteUInt(str, ref id, 1, 5000))
                        {
                            if(relEquipment.TableData.Contains(id))
                            {
                                var ed = relEquipment.TableData[id];
                                // Data values go into the evaluator as a float or a string, as
                                // ElementData supplies them.
                                Variables[varName] = ed.GetObjectForPlcAsFloatOrString();
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if(indexOfAlarmWith != -1 || indexOfAl != -1)
                    {
                        //check alarm
                        var str = indexOfAlarmWith != -1
                            ? varName.Substring(indexOfAlarmWith + "alarm".Length)
                            : varName.Substring(indexOfAl + "al".Length);
                        if(SomeFunctions.TryParseAndWriteUInt(str, ref id, 1, 5000))
                        {
                            if(relEquipment.TableAlarm.Contains(id))
                            {
                                var ea = relEquipment.TableAlarm[id];

                                // The alarm state is given as the text "True" or "False", not as a
                                // bool.
                                Variables[varName] = ea.IsOn ? "True" : "False";
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if(indexOfConfigWith != -1 || indexOfC != -1)
                    {
                        //check config
                        var str = indexOfConfigWith != -1
                            ? varName.Substring(indexOfConfigWith + "config".Length)
                            : varName.Substring(indexOfC + "cf".Length);
                        if(SomeFunctions.TryParseAndWriteUInt(str, ref id, 1, 5000))
                        {
                            if(relEquipment.TableConfig.Contains(id))
                            {
                                var ec = relEquipment.TableConfig[id];

                                // Config values are passed as the element's PLC object, without
                                // the float conversion used for data.
                                Variables[varName] = ec.GetObjectForPlc();
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if(indexOfSeverityLevel != -1)
                    {
                        //check severity level
                        Variables[varName] = relEquipment.MyAlarmSeverityLevel;
                    }
                    else if(indexOfSeverityType != -1)
                    {
                        //check severity type
                        Variables[varName] = SomeEnum.SeverityTypeToString(relEquipment.MyAlarmSeverityType);
                    }
                    else if(indexOfCanId != -1)
                    {
                        //check can id
                        var str = varName.Substring(indexOfCanId + "canid".Length);

                        // A canid name only has its id checked. No value is written, so the
                        // variable keeps whatever value it already had.
                        if(SomeFunctions.TryParseAndWriteUInt(str, ref id, 1, 5000) == false) return false;
                    }
                }
            }

            // True means every marked name resolved; unmarked names are not checked.
            return true;
        }
        catch(Exception ex)
        {
            // The exception is logged with the expression text so the failing expression can be
            // identified.
            RelEquipment.CompasMonitoringGlobals.Debug.AddToListExceptions(
                "Failed RefreshVarsExpressionEval " + Expression + ": " + ex);

            return false;
        }
    }

    /// <summary>
    /// Returns false both when refresh fails and when the expression is false, so callers can't
    /// tell the two apart.
    /// </summary>
    public bool GetBoolFromEval()
    {
        try
        {
            if(RefreshVarsExpressionEval())
            {
                return EvaluateBool();
            }

            return false;
        }
        catch(Exception ex)
        {
            RelEquipment.CompasMonitoringGlobals.Debug.AddToListExceptions(ex);

            return false;
        }
    }

    public float GetFloatFromEval()
    {
        try
        {
            if(RefreshVarsExpressionEval())
            {
                var res = Evaluate();
                // The conversion follows the runtime type: double, float and int become a float,
                // and a bool becomes 1 or 0. Any other type, such as a string, gives NaN, as do a
                // failed refresh and an exception.
                if(res is double)
                {
                    return (float)(double)Evaluate();
                }

                if(res is float)
                {
                    return (float)Evaluate();
                }

                if(res is int)
                {
                    return (int)Evaluate();
                }

                if(res is bool)
                {
                    var b = (bool)res;

                    if(b) return 1F;

                    return 0F;
                }

                return float.NaN;
            }

            return float.NaN;
        }
        catch(Exception ex)
        {
            RelEquipment.CompasMonitoringGlobals.Debug.AddToListExceptions(
                "Failed to process expression " + Expression + ": " + ex);

            return float.NaN;
        }
    }

    /// <summary>
    /// A null result, a failed refresh and an exception all give the literal "Error".
    /// </summary>
    public string GetStringFromEval()
    {
        try
        {
            if(RefreshVarsExpressionEval())
            {
                var retO = Evaluate();
                if(retO == null)
                {
                    return "Error";
                }

                // Floating results use two decimals, so 3.14159 becomes "3.14", with the decimal
                // separator of TheNumberFormat. Other types use their own ToString.
                if(retO is double)
                {
                    return ((double)retO).ToString("F2", CompasStaticVars.TheNumberFormat);
                }

                if(retO is float)
                {
                    return ((float)retO).ToString("F2", CompasStaticVars.TheNumberFormat);
                }

                return retO.ToString();
            }

            return "Error";
        }
        catch(Exception ex)
        {
            RelEquipment.CompasMonitoringGlobals.Debug.AddToListExceptions(ex);

            return "Error";
        }
    }
}
