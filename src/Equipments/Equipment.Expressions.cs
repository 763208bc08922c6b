/*
 * Extends Equipment with three jobs: exporting its element tables as MediaWiki markup or XML,
 * evaluating user expressions whose variable names point at data, alarm, severity or PLC values,
 * and copying element settings between the live tables and an EquipmentConfig store in both
 * directions. PrepareExpressionEval builds each evaluator, and RefreshVarsExpressionEval runs
 * before each evaluation to resolve every variable name to an equipment relative to this one. The
 * PLC data and alarm builders create an element plus two config elements that share one captured
 * evaluator, so setting the expression config replaces the evaluator the element reads. Loading
 * runs from the store into the live tables and can recurse into sub-equipment; the
 * UpdateEquipmentConfig methods run the other way.
 */
using System;
using System.Xml;
using ZalmeMex.ExpressionEvaluation;
using ZalmeMex.Elements;

using ZalmeMex.Monitoring;
using ZalmeMex.Inventory;
using ZalmeMex.Features.Inventory;
using static ZalmeMex.Elements.SomeEnum;
using Unit = ZalmeMex.Elements.SomeEnum.Unit;
namespace ZalmeMex.Equipments
{
	//===================================//
	//=== EQUIPMENT =======================//
	//===================================//
	public abstract partial class Equipment: IDevice
	{
        //===================================//
        //=== METHODS =======================//
        //===================================//

		//===================================//
		//=============  WIKI DOCUMENTATION GENERATION  ===============//
		//===================================//
		public string GetWikiDoc()
		{
			// Builds the page by string concatenation in MediaWiki table markup: '{|' opens a
			// table, '!' lines are header cells, '|' lines are cells, '|-' starts a row and '|}'
			// closes it. Sections come in a fixed order: description, alarm, data, configuration,
			// control.
			string theRet = "=== The "+StdInfo.DisplayName+" Level ===\r\n\r\n";

			theRet += "==== Description table ====\r\n";
			theRet += "{|align=\"center\" border=\"1\"\r\n!id \r\n!Name \r\n!Group \r\n!Description \r\n|-\r\n";
			foreach(ElementDescription ed in TableDescription)
			{
				
				// Ids are formatted with CompasStaticVars.TheCultureInfo rather than the thread's
				// current culture, as in every table below.
				theRet+="|"+ed.Id.ToString(CompasStaticVars.TheCultureInfo)+"\r\n";
				theRet+="|"+ed.Name+"\r\n";
				theRet+="|"+ed.Group+"\r\n";
				theRet+="|"+ed.Help+"\r\n";
				theRet+="|-\r\n";
			}
			
			theRet += "|}\r\n\r\n\r\n";

			theRet += "==== Alarm table ====\r\n";
			theRet += "{|align=\"center\" border=\"1\"\r\n!id \r\n!Name \r\n!Description \r\n|-\r\n";
			foreach(ElementAlarm ealm in TableAlarm)
			{
				
				theRet+="|"+ealm.Id.ToString(CompasStaticVars.TheCultureInfo)+"\r\n";
				theRet+="|"+ealm.Name+"\r\n";
				theRet+="|"+ealm.Help+"\r\n";
				theRet+="|-\r\n";
			}
			
			theRet += "|}\r\n\r\n\r\n";

			theRet += "==== Data table ====\r\n";
			theRet += "{|align=\"center\" border=\"1\"\r\n!id \r\n!Name \r\n!Group \r\n!Description \r\n|-\r\n";
			foreach(ElementData ed in TableData)
			{
				
				theRet+="|"+ed.Id.ToString(CompasStaticVars.TheCultureInfo)+"\r\n";
				theRet+="|"+ed.Name+"\r\n";
				theRet+="|"+ed.Group+"\r\n";
				theRet+="|"+ed.Help+"\r\n";
				theRet+="|-\r\n";
			}
			
			theRet += "|}\r\n\r\n\r\n";


			theRet += "==== Configuration table ====\r\n";
			// Only the configuration table has the extra Range column, filled from each element's
			// HelpRange.
			theRet += "{|align=\"center\" border=\"1\"\r\n!id \r\n!Name \r\n!Group \r\n!Description \r\n!Range \r\n|-\r\n";
			foreach(ElementConfig ec in TableConfig)
			{
				theRet+="|"+ec.Id.ToString(CompasStaticVars.TheCultureInfo)+"\r\n";
				theRet+="|"+ec.Name+"\r\n";
				theRet+="|"+ec.Group+"\r\n";
				theRet+="|"+ec.Help+"\r\n";
				theRet+="|"+ec.HelpRange+"\r\n";
				theRet+="|-\r\n";
			}
			
			theRet += "|}\r\n\r\n\r\n";

			theRet += "==== Control table ====\r\n";
			theRet += "{|align=\"center\" border=\"1\"\r\n!id \r\n!Name \r\n!Group \r\n!Description \r\n|-\r\n";
			foreach(ElementControl ec in TableControl)
			{
				
				theRet+="|"+ec.Id.ToString(CompasStaticVars.TheCultureInfo)+"\r\n";
				theRet+="|"+ec.Name+"\r\n";
				theRet+="|"+ec.Group+"\r\n";
				theRet+="|"+ec.Help+"\r\n";
				theRet+="|-\r\n";
			}
			
			theRet += "|}\r\n\r\n\r\n";

			return theRet;
		}


		/// <summary>
		/// Requires a non-null evaluator reference, then replaces it with a new evaluator bound to
		/// the monitoring globals. Because the parameter is ref, the caller's variable points at
		/// the new evaluator afterwards, including a local captured by the PLC delegates below.
		/// Returns Ok only when the variables resolve and a trial Evaluate succeeds; otherwise it
		/// returns BadArgument and logs any exception.
		/// </summary>
		public  SetValueCode PrepareExpressionEval(ref ExpressionEval anExpr,String expression)
		{
			if(anExpr == null)
				return SetValueCode.BadArgument;


			anExpr = new ExpressionEval(CompasMonitoringGlobals);
			anExpr.Expression = expression;

			
			//the configured eval "@(option_string)"
			String[] Param = expression.Split('@');
			// Scans for '@(name)' options. Splitting on '@' leaves each option at the start of a
			// later piece, so piece 0, the text before the first '@', is skipped. For 'x +
			// @(speed)' the pieces are 'x + ' and '(speed)'; ')' is at index 6, so Substring(1, 5)
			// gives 'speed', which is set to 5. A piece without a closing parenthesis is ignored.
			for (int i = 1; i < Param.Length; i++)
			{
				if (Param[i].StartsWith("("))
				{
					int k = Param[i].IndexOf(")");
					if (k != -1)
					{
						anExpr.SetVariable(Param[i].Substring(1, k - 1), 5);
					}
				}
			}




			// Variables found in the expression are resolved to current values before the trial
			// evaluation; one unresolvable name rejects the whole expression.
			if(RefreshVarsExpressionEval(ref anExpr) == false)
				return SetValueCode.BadArgument;

			try
			{
			anExpr.Evaluate();
			return SetValueCode.Ok;
			}
			catch(Exception e)
			{
				CompasMonitoringGlobals.Debug.AddToListExceptions(e);
				return SetValueCode.BadArgument;
			}

			
		}

		/// <summary>
		/// Fills every evaluator variable whose name contains 'data', 'alarm', 'severity_level',
		/// 'severity_type' or 'plcvariable'; other variables keep their values. Text before the
		/// keyword is a relative path that selects the equipment, and text after it is an id.
		/// Returns false at the first name that can't be resolved, leaving earlier variables
		/// already updated. It also returns false on any exception, which is logged.
		/// </summary>
		private  bool RefreshVarsExpressionEval(ref ExpressionEval anExpr)
		{
			try
			{
				// Names are copied into an array first, so assigning into Variables below doesn't
				// change the key collection while it is being enumerated.
				string[] variableNames = new string[anExpr.Variables.Keys.Count];
				int index = 0;
				foreach (string name in anExpr.Variables.Keys)
				{
					variableNames[index] = name;
					index++;
				}

				foreach (string text in variableNames)
				{
					int posData = text.IndexOf("data");
					int posAlarm = text.IndexOf("alarm");
					int posSeverityLevel = text.IndexOf("severity_level");
					int posSeverityType = text.IndexOf("severity_type");
					int posPlcVariable = text.IndexOf("plcvariable");
					// Keywords are tested in this fixed order, so a name that contains two of them
					// is handled by the first match; 'data' wins over 'alarm'.
					if (posData != -1 || posAlarm != -1 || posSeverityLevel != -1 || posSeverityType != -1 || posPlcVariable != -1)
					{
						// theRelPath stays empty for plcvariable names, so those always resolve to
						// this equipment.
						string theRelPath = "";
						if (posData != -1)
						{
							theRelPath = text.Substring(0, posData);
						}
						else if (posAlarm != -1)
						{
							theRelPath = text.Substring(0, posAlarm);
						}
						else if (posSeverityLevel != -1)
						{
							theRelPath = text.Substring(0, posSeverityLevel);
						}
						else if (posSeverityType != -1)
						{
							theRelPath = text.Substring(0, posSeverityType);
						}

						Equipment anEquOfExpr = null;
						// Prefix examples: 'data12' has an empty prefix and reads this equipment.
						// 'dc1_data3' looks up 'es1_dc1_' under EnergySystem1. With site id 7,
						// 'sa2_data5' looks up 's7_sa2_' under the site. 'sa' must be tested
						// before 's', which would otherwise catch it. Any other prefix leaves the
						// equipment null.
						if(theRelPath == "")
						{
							anEquOfExpr = this;
						}
						else if (theRelPath.StartsWith("dc"))
						{
							anEquOfExpr = CompasMonitoringGlobals.Site.EnergySystem1.GetSubEquipmentByShort(
								"es1_"+theRelPath);
						}
						else if (theRelPath.StartsWith("sa"))
						{
							anEquOfExpr = CompasMonitoringGlobals.Site.GetSubEquipmentByShort(
								"s"+CompasMonitoringGlobals.Site.Id.ToString(CompasStaticVars.TheCultureInfo)+"_"+theRelPath);
						}
						else if (theRelPath.StartsWith("s"))
						{
							anEquOfExpr = CompasMonitoringGlobals.Site;
						}
						else if (theRelPath.StartsWith("es"))
						{
							anEquOfExpr = CompasMonitoringGlobals.Site.EnergySystem1;
						}

						uint theEdId = 0U;
						
						// An unknown prefix or a failed sub-equipment lookup rejects the whole
						// refresh.
						if (anEquOfExpr == null)
						{
							return false;
						}
						if (posData != -1)
						{
							// The digits after the keyword are parsed by
							// SomeFunctions.TryParseAndWriteUInt with the bounds 1U and 5000U; for
							// 'data12' the id is 12. A failed parse, or an id missing from the
							// table, rejects the refresh.
							if (!SomeFunctions.TryParseAndWriteUInt(text.Substring(posData + "data".Length), ref theEdId, 1U, 5000U))
							{
								return false;
							}
							if (!anEquOfExpr.TableData.Contains(theEdId))
							{
								return false;
							}
							ElementData theEd = anEquOfExpr.TableData[theEdId];
							// Stores the object returned by the data element's GetObject rather
							// than its display text.
							anExpr.Variables[text] = theEd.GetObject();
						}
						else if (posAlarm != -1)
						{
							if (!SomeFunctions.TryParseAndWriteUInt(text.Substring(posAlarm + "alarm".Length), ref theEdId, 1U, 5000U))
							{
								return false;
							}
							if (!anEquOfExpr.TableAlarm.Contains(theEdId))
							{
								return false;
							}
							ElementAlarm theEd2 = anEquOfExpr.TableAlarm[theEdId];
							// Alarm state goes into the expression as the strings "True" or
							// "False", not as bool values.
							if (theEd2.IsOn)
							{
								anExpr.Variables[text] = "True";
							}
							else
							{
								anExpr.Variables[text] = "False";
							}
						}
						else if (posSeverityLevel != -1)
						{
							// Severity names ignore any text after the keyword; only the selected
							// equipment matters.
							anExpr.Variables[text] = anEquOfExpr.MyAlarmSeverityLevel;
						}
						else if (posSeverityType != -1)
						{
							// The severity type is converted to text by SeverityTypeToString
							// before it is stored.
							anExpr.Variables[text] = SeverityTypeToString(anEquOfExpr.MyAlarmSeverityType);
						}
						else if (posPlcVariable != -1)
						{
							if (!SomeFunctions.TryParseAndWriteUInt(text.Substring(posPlcVariable + "plcvariable".Length), ref theEdId, 1U, 5000U))
							{
								return false;
							}

							bool found = false;
							// PLC variables are found by a linear search of the global table,
							// comparing each Key with the id's decimal text; for 'plcvariable4'
							// the key must equal "4". The first match wins, and no match rejects
							// the refresh.
							foreach (PLC.PlcVariable pvar in CompasMonitoringGlobals.TablePlcVariable)
							{
								if (pvar.Key == theEdId.ToString())
								{
									anExpr.Variables[text] = pvar.Obj;
									found = true;
									break;
								}
							}
							if (!found)
							{
								return false;
							}
						}
					}
				}
				return true;
			}
			catch(Exception e)
			{
				CompasMonitoringGlobals.Debug.AddToListExceptions(e);
				return false;
			}
		}

		/// <summary>
		/// Returns a boxed float for double, float or int results, and boxed int 1 or 0 for bool
		/// results. Any other type, a null evaluator, a failed refresh or an exception gives null.
		/// The numeric branches call Evaluate a second time to get the value they convert.
		/// </summary>
		public  object GetFloatFromEval(ref ExpressionEval anExpr)
		{
			try
			{
				if(anExpr != null)
					if(this.RefreshVarsExpressionEval(ref anExpr)== true)
				{
						object o= anExpr.Evaluate();
						
						if(o is double)
						return(float)((double)anExpr.Evaluate());
						else if(o is float)
							return(float)((float)anExpr.Evaluate());
						else if(o is int)
							return(float)((int)anExpr.Evaluate());
						else if(o is bool)
						{
							bool boo = (bool)o;
							if(boo==true)
								return 1;
							else
								return 0;
						}
						return null;
				}
				return null;
			}
			catch(Exception e)
			{
				CompasMonitoringGlobals.Debug.AddToListExceptions(e);
				return null;
			}
		}

		/// <summary>
		/// Returns false both for a false result and for any failure (null evaluator, unresolved
		/// variable, exception), so callers can't tell the two apart.
		/// </summary>
		public  bool GetBoolFromEval(ref ExpressionEval anExpr)
		{
			try
			{
				if(anExpr != null)
					if(this.RefreshVarsExpressionEval(ref anExpr)== true)
					return anExpr.EvaluateBool();
				return false;
			}
			catch(Exception e)
			{
				CompasMonitoringGlobals.Debug.AddToListExceptions(e);
				return false;
			}
		}


        /// <summary>
        /// Adds user-defined PLC data slot i: data element 351 + (i - 1), plus config elements 1301
        /// + (i - 1) * 10 for its name and 1302 + (i - 1) * 10 for its expression. For i = 3 that
        /// gives data 353 and configs 1321 and 1322. Because i is unsigned, only values above 20
        /// are rejected; i = 0 wraps the subtraction and gives 350, 1291 and 1292.
        /// </summary>
        public void AddStandardEquipmentPlcDataWithConfig(uint i)
        {
            if(i<0 || i >20)
                return ;

            // evalD1 is captured by all four delegates below. The expression setter replaces it
            // through ref, so the data getters read whatever evaluator was prepared last. Until an
            // expression is set, it is a fresh evaluator with no expression.
            ExpressionEval evalD1 = new ExpressionEval(CompasMonitoringGlobals);
            ElementData edPlc1 = null;
            // If the data id already exists, the whole slot is skipped, configs included, so a
            // second call with the same i adds nothing.
            if(this.TableData.Contains(351u + (i - 1u)))
                return;

            // Both getters refresh the variables and evaluate on every read, ignoring the refresh
            // result. Errors are logged and returned as text starting with '?? ' instead of a
            // value.
            edPlc1 = new ElementData(this,
                351u + (i - 1u),"PLC Data "+i.ToString(CompasStaticVars.TheCultureInfo), "PLC", "",

                Unit.None,
                delegate()
                {
                    try
                    {
                        RefreshVarsExpressionEval(ref evalD1);
                        return (string)evalD1.Evaluate().ToString();
                    }
                    catch (Exception eee)
                    {
                        CompasMonitoringGlobals.Debug.AddToListExceptions(eee);
                        return "?? "+eee.Message;
                    }
                },
                delegate()
                {
                    try
                    {
                        RefreshVarsExpressionEval(ref evalD1);
                        return evalD1.Evaluate();
                    }
                    catch (Exception eee)
                    {
                        CompasMonitoringGlobals.Debug.AddToListExceptions(eee);
                        return "?? "+eee.Message;
                    }

                },
                false,
                "This is a PLC data defined by the user. The data is defined by the 'PLC Data Name' and the 'PLC Data Mathematical Expression' configuration elements.");




            // The name getter returns the stored config value. If reading it throws, for example
            // when the value isn't a string, it resets the value to the default 'PLC Data i', logs
            // the exception and returns '?? '.
            ElementConfig ec1 = new ElementConfig(this,
                1301u + (i - 1u) * 10u, "PLC Data "+i.ToString(CompasStaticVars.TheCultureInfo)+" Name", "PLC", "",
                    Unit.None,
                    delegate()
                    {
                        try
                        {

                            return (string)TableConfig[1301u + (i - 1u) * 10u].ValueReadWrite;
                        }
                        catch(Exception e)
                        {
                            TableConfig[1301u + (i - 1u) * 10u].ValueReadWrite = "PLC Data "+i.ToString(CompasStaticVars.TheCultureInfo);
                            CompasMonitoringGlobals.Debug.AddToListExceptions(e);
                            return "?? ";
                        }
                    },
                    delegate(String val)
                    {
                        // Empty or null names are refused. An accepted name is written to the
                        // config value, the live data element and the CustomName of the matching
                        // entry in EquipmentConfig.TableDataBase, keeping all three the same.
                        if(val==null || val=="")
                            return SetValueCode.BadArgument;
                        TableConfig[1301u + (i - 1u) * 10u].ValueReadWrite=val;
                        edPlc1.Name=val;
                        EquipmentConfig.TableDataBase[351u + (i - 1u)].CustomName = val;
                        return SetValueCode.Ok;
                    },"This is the name of the user defined PLC Data", "");

            ElementConfig ec2 = new ElementConfig(this,
                1302u + (i - 1u) * 10u, "PLC Data "+i.ToString(CompasStaticVars.TheCultureInfo)+" Mathematical Expression", "PLC", "",
                    Unit.None,
                    delegate()
                    {
                        try
                        {

                            return (string)TableConfig[1302u + (i - 1u) * 10u].ValueReadWrite;
                        }
                        catch(Exception e)
                        {
                            TableConfig[1302u + (i - 1u) * 10u].ValueReadWrite = "";
                            CompasMonitoringGlobals.Debug.AddToListExceptions(e);
                            return "?? ";
                        }
                    },
                    delegate(String val)
                    {
                        TableConfig[1302u + (i - 1u) * 10u].ValueReadWrite=val;
                        // The expression is stored even when PrepareExpressionEval rejects it, and
                        // the setter reports Ok either way; a bad expression shows up later as '??
                        // ' text from the data element.
                        PrepareExpressionEval(ref evalD1,val);

                        return SetValueCode.Ok;
                    },"This is the mathematical expression of the data. The syntax for writting mathematical expression is described in the PLC chapter. The PLC data element is the result of the calculation.", "");
                




        }

        /// <summary>
        /// Uses the same pattern as the PLC data builder, but for alarms: alarm 101 + (i - 1), name
        /// config 1001 + (i - 1) * 10 and condition config 1002 + (i - 1) * 10. For i = 2 that
        /// gives alarm 102 with configs 1011 and 1012.
        /// </summary>
        public void AddStandardEquipmentPlcAlarmWithConfig(uint i)
        {
            if (i < 0 || i > 20)
                return;

            ExpressionEval evalAl = new ExpressionEval(CompasMonitoringGlobals);
            ElementAlarm newEa=null;
            // An existing alarm id skips the whole slot, configs included.
            if (this.TableAlarm.Contains(101u + (i - 1u)))
                return;
            
            newEa = new ElementAlarm(this,
                101u + (i - 1u), "PLC Alarm " + i.ToString(CompasStaticVars.TheCultureInfo),
                SeverityType.None, 0,
    delegate()
    {
        try
        {
            RefreshVarsExpressionEval(ref evalAl);
            // The result is cast to bool, so a non-bool result throws, is logged and reads as
            // false. A false result evaluates the expression a second time before returning false.
            if ((bool)evalAl.Evaluate() == true)
                return true;
            else if ((bool)evalAl.Evaluate() == false)
                return false;
            else
                return false;
        }
        catch (Exception eee)
        {
            CompasMonitoringGlobals.Debug.AddToListExceptions(eee);
            return false;
        }
    }, "This is a PLC alarm defined by the user. The alarm is defined by the 'PLC Alarm Name' and the 'PLC Alarm Boolean Condition' configuration elements.");
            newEa.Fixing = "!!This alarm is specific to the system configuration!! -> check the specified condition";

            ElementConfig ec1 = new ElementConfig(this,
                1001u + (i - 1u) * 10u, "PLC Alarm " + i.ToString(CompasStaticVars.TheCultureInfo) + " Name", "PLC", "",
                    Unit.None,
                    delegate()
                    {
                        try
                        {

                            // On a read failure the getter resets the name to the default 'PLC
                            // Alarm i', logs the exception and returns '?? '.
                            return (string)TableConfig[1001u + (i - 1u) * 10u].ValueReadWrite;
                        }
                        catch (Exception e)
                        {
                            TableConfig[1001u + (i - 1u) * 10u].ValueReadWrite = "PLC Alarm " + i.ToString(CompasStaticVars.TheCultureInfo);
                            CompasMonitoringGlobals.Debug.AddToListExceptions(e);
                            return "?? ";
                        }
                    },
                    delegate(String val)
                    {
                        // Empty or null names are refused. A new name updates the config value,
                        // the live alarm and the CustomName in EquipmentConfig.TableAlarmBase for
                        // alarm id 101 + (i - 1).
                        if (val == null || val == "")
                            return SetValueCode.BadArgument;
                        TableConfig[1001u + (i - 1u) * 10u].ValueReadWrite = val;
                        newEa.Name = val;
                        EquipmentConfig.TableAlarmBase[101u + (i - 1u)].CustomName=val;
                        return SetValueCode.Ok;
                    }, "This is the name of the user defined PLC Alarm", "");
            ElementConfig ec2 = new ElementConfig(this,
                1002u + (i - 1u) * 10u, "PLC Alarm " + i.ToString(CompasStaticVars.TheCultureInfo) + " Boolean Expression", "PLC", "",
                    Unit.None,
                    delegate()
                    {
                        try
                        {

                            return (string)TableConfig[1002u + (i - 1u) * 10u].ValueReadWrite;
                        }
                        catch (Exception e)
                        {
                            TableConfig[1002u + (i - 1u) * 10u].ValueReadWrite = "";
                            CompasMonitoringGlobals.Debug.AddToListExceptions(e);
                            return "?? ";
                        }
                    },
                    delegate(String val)
                    {
                        TableConfig[1002u + (i - 1u) * 10u].ValueReadWrite = val;
                        // As with PLC data, the new condition is stored and Ok is returned whether
                        // or not it prepares cleanly; the captured evalAl is replaced through ref.
                        PrepareExpressionEval(ref evalAl, val);

                        return SetValueCode.Ok;
                    }, "This is the boolean expression of the alarm. When the expression calculation is true, the alarm is set (after the alarm set delay). When the expression calculation is false, the alarm is cleared (after the clear delay). The syntax for writting boolean expression isdescribed in the PLC chapter", "");



        }

        /// <summary>
        /// Does nothing for fake equipment. Loads every category from the store with auth id 0,
        /// recursing only when asked. Any exception is logged and not rethrown, so steps already
        /// applied before it stay in effect.
        /// </summary>
        public void LoadEquipmentConfiguration(EquipmentConfig startEquipmentConfig, bool recursive)
		{
			if(IsFake)
				return;
			try
            {
                int startTicks = Environment.TickCount;
				UpdateConfigurationFromBase(startEquipmentConfig, true, true, true, true, true, recursive, 0);
                int elapsedTicks = Environment.TickCount - startTicks;
                GC.KeepAlive(elapsedTicks);
			}
			catch(Exception e)
			{
				CompasMonitoringGlobals.Debug.AddToListExceptions(e);
			}
		}

		/// <summary>
		/// Copies saved data settings onto the live elements whose ids exist in both tables; store
		/// entries with no live element are ignored.
		/// </summary>
		public void UpdateDataFromBase(EquipmentConfig equipmentConfig)
		{
			// This reads the argument, like the other Update...FromBase methods.
			foreach(ElementDataBase ed in equipmentConfig.TableDataBase)
			{
				if(this.TableData.Contains(ed.Id))
				{
					this.TableData[ed.Id].LoadFromElementDataBase(ed);
				}
			}
		}

        /// <summary>
        /// Loads descriptions the same way, passing the license to each element's loader.
        /// </summary>
        public void UpdateDescriptionFromBase(EquipmentConfig equipmentConfig)
        {
            foreach (ElementDescriptionBase ed in equipmentConfig.TableDescriptionBase)
            {
                if (this.TableDescription.Contains(ed.Id))
                {
                    this.TableDescription[ed.Id].LoadFromElementDescriptionBase(ed, CompasMonitoringGlobals.MyLicense);
                }
            }
        }

		/// <summary>
		/// Copies saved alarm settings onto the live alarms that share an id; other entries are
		/// ignored.
		/// </summary>
		public void UpdateAlarmFromBase(EquipmentConfig equipmentConfig)
		{
			foreach(ElementAlarmBase ea in equipmentConfig.TableAlarmBase)
			{
				if(this.TableAlarm.Contains(ea.Id))
				{
					this.TableAlarm[ea.Id].LoadFromAlarmBase(ea);
				}
			}
		}

        /// <summary>
        /// from and to limit the ids loaded only when both are nonzero, and both ends are
        /// inclusive: from = 1001 and to = 1010 load ids 1001 through 1010, while 0, 0 loads every
        /// entry.
        /// </summary>
        public void UpdateConfigFromBase(EquipmentConfig equipmentConfig, uint from, uint to)
        {
            foreach (ElementConfigBase ec in equipmentConfig.TableConfigBase)
            {
                if (from != 0 && to != 0 && (ec.Id < from || ec.Id > to))
                    continue;
                if (this.TableConfig.Contains(ec.Id))
                {
                    this.TableConfig[ec.Id].LoadFromElementConfigBase(ec, CompasMonitoringGlobals.MyLicense);
                }
            }
        }

		/// <summary>
		/// Loads controls by matching id, passing the license along like the config loader.
		/// </summary>
		public void UpdateControlFromBase(EquipmentConfig equipmentConfig)
		{
			foreach(ElementControlBase ectrl in equipmentConfig.TableControlBase)
			{
				if(this.TableControl.Contains(ectrl.Id))
				{
                    this.TableControl[ectrl.Id].LoadFromElementControlBase(ectrl, CompasMonitoringGlobals.MyLicense);
				}
			}
		}

		/// <summary>
		/// Applies each selected category from the given store, each one gated by IsWriteAllowed
		/// for theAuthid. Config loads before descriptions, alarms and data, and controls load
		/// last; controls share the configuration flag. With recursive set, each sub-equipment gets
		/// the same flags.
		/// </summary>
		public void UpdateConfigurationFromBase(EquipmentConfig startEquipmentConfig, bool description, bool alarm, bool configuration, bool data, bool dataRecord, bool recursive, int theAuthid)
		{
            if (configuration && IsWriteAllowed(theAuthid))
                this.UpdateConfigFromBase(startEquipmentConfig,0,0);
            if (description && IsWriteAllowed(theAuthid))
                this.UpdateDescriptionFromBase(startEquipmentConfig);
			
			if(alarm && IsWriteAllowed(theAuthid))
				UpdateAlarmFromBase(startEquipmentConfig);
			if(data && IsWriteAllowed(theAuthid))
				UpdateDataFromBase(startEquipmentConfig);
			if(dataRecord)
				IsWriteAllowed(theAuthid);
            if (configuration && IsWriteAllowed(theAuthid))
                UpdateControlFromBase(startEquipmentConfig);

			if(recursive)
			{
				for(int i=0;i<this.ListOfSubEquipment.Count;i++)
				{
                    // GetOrCreateEquipmentConfig finds or creates the child store for the
                    // sub-equipment's relative path, so a sub-equipment with no saved entry
                    // receives a new child store instead of being skipped.
                    ListOfSubEquipment[i].UpdateConfigurationFromBase(startEquipmentConfig.GetOrCreateEquipmentConfig(ListOfSubEquipment[i].GetRelPath()), description,alarm,configuration,data,dataRecord,recursive,theAuthid);
				}
			}
		}


        /// <summary>
        /// Works in the reverse direction from the loaders: pushes live description settings into
        /// EquipmentConfig. When an entry is absent, a base entry with the element's id and name is
        /// added first, then the element is copied into it. Base entries for ids that are no longer
        /// live stay in place.
        /// </summary>
        public void UpdateEquipmentConfigDescriptionTable()
        {
            foreach (ElementDescription ed in this.TableDescription)
            {
                if (!EquipmentConfig.TableDescriptionBase.Contains(ed.Id))
                {
                    EquipmentConfig.TableDescriptionBase.Add(new ElementDescriptionBase(ed.Id, ed.Name));
                }
                ed.CopyToElementDescriptionBase(EquipmentConfig.TableDescriptionBase[ed.Id]);
            }
        }

		/// <summary>
		/// Applies the same add-then-copy step to alarms.
		/// </summary>
		public void UpdateEquipmentConfigAlarmTable()
		{
			foreach(ElementAlarm ea in this.TableAlarm)
			{
                if (!EquipmentConfig.TableAlarmBase.Contains(ea.Id))
                {
                    EquipmentConfig.TableAlarmBase.Add(new ElementAlarmBase(ea.Id, ea.Name));
                }
                ea.CopyToElementAlarmBase(EquipmentConfig.TableAlarmBase[ea.Id]);
			}
		}
		/// <summary>
		/// Applies the same add-then-copy step to data elements.
		/// </summary>
		public void UpdateEquipmentConfigDataTable()
		{
			foreach(ElementData ed in this.TableData)
			{
                if (!EquipmentConfig.TableDataBase.Contains(ed.Id))
                {
                    EquipmentConfig.TableDataBase.Add(new ElementDataBase(ed.Id, ed.Name));
                }
                ed.CopyToElementDataBase(EquipmentConfig.TableDataBase[ed.Id]);
			}
		}
        /// <summary>
        /// Applies the same add-then-copy step to config elements.
        /// </summary>
        public void UpdateEquipmentConfigConfigTable()
        {
            foreach (ElementConfig ec in this.TableConfig)
            {
                if (!EquipmentConfig.TableConfigBase.Contains(ec.Id))
                {
                    EquipmentConfig.TableConfigBase.Add(new ElementConfigBase(ec.Id, ec.Name));
                }
                ec.CopyToElementConfigBase(EquipmentConfig.TableConfigBase[ec.Id]);
            }
        }

        /// <summary>
        /// Applies the same add-then-copy step to control elements.
        /// </summary>
        public void UpdateEquipmentConfigControlTable()
        {
            foreach (ElementControl ecntr in this.TableControl)
            {
                if (!EquipmentConfig.TableControlBase.Contains(ecntr.Id))
                {
                    EquipmentConfig.TableControlBase.Add(new ElementControlBase(ecntr.Id, ecntr.Name));
                }
                ecntr.CopyToElementControlBase(EquipmentConfig.TableControlBase[ecntr.Id]);
            }
        }

        /// <summary>
        /// Writes one description_table element containing each description's XML; the help and
        /// license flags and the license are passed to each element.
        /// </summary>
        public void AddXmlDescriptionTable(XmlTextWriter xmlWriter, bool help, bool getLicInfo)
        {
            xmlWriter.WriteStartElement("description_table");
            foreach (ElementDescription ed in this.TableDescription)
            {
                ed.AddXMLText(xmlWriter,help,getLicInfo,CompasMonitoringGlobals.MyLicense);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// With getUnactive set, every alarm is written; otherwise only alarms whose IsOn is true.
        /// </summary>
        public void AddXmlAlarmTable(XmlTextWriter xmlWriter, bool getUnactive, bool gethelp, bool getfix)
        {
            xmlWriter.WriteStartElement("alarm_table");
            for (int i = 0; i < this.TableAlarm.Count; i++)
            {
                if (getUnactive)
                {
                    this.TableAlarm[i].AddXMLText(xmlWriter, gethelp,getfix);
                    continue;
                }
                if (this.TableAlarm[i].IsOn)
                {
                        this.TableAlarm[i].AddXMLText(xmlWriter, gethelp,getfix);
                        continue;
                }
                
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// onlyEventToPost selects the events: 0 writes all, 1 writes those flagged for the
        /// primary, 2 writes those flagged for the secondary, and any other value writes an empty
        /// table. In modes 1 and 2 each written event's flag is cleared and the equipment-wide
        /// new-events flag is reset, so the next call in that mode writes only events flagged
        /// since.
        /// </summary>
        public void AddXmlEventTable(XmlTextWriter xmlWriter,int onlyEventToPost)
        {
            xmlWriter.WriteStartElement("event_table");
            // The scan, the per-event flag clearing and the equipment-wide reset all run under one
            // lock on TableEvent.
            lock (this.TableEvent)
            {
                for (int i = 0; i < this.TableEvent.Count; i++)
                {
                    if(onlyEventToPost==0
                        || onlyEventToPost==1 && this.TableEvent[i].MustBePostedToPrimary
                        || onlyEventToPost==2 && this.TableEvent[i].MustBePostedToSecondary)
                    {
                        if(onlyEventToPost==1 && this.TableEvent[i].MustBePostedToPrimary)
                            this.TableEvent[i].MustBePostedToPrimary = false;
                        if(onlyEventToPost==2 && this.TableEvent[i].MustBePostedToSecondary)
                            this.TableEvent[i].MustBePostedToSecondary= false;

                        this.TableEvent[i].AddXMLText(xmlWriter);
                    }
                    

                }
                if(onlyEventToPost==1)
                    this.NewEventsToPostToPrimary =false;
                else if(onlyEventToPost==2)
                    this.NewEventsToPostToSecondary = false;
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes every data element; the help and license flags are passed through.
        /// </summary>
        public void AddXmlDataTable(XmlTextWriter xmlWriter, bool gethelp , bool getLicInfo)
        {
            xmlWriter.WriteStartElement("data_table");
            for (int i = 0; i < this.TableData.Count; i++)
            {
                this.TableData[i].AddXMLText(xmlWriter, gethelp ,getLicInfo);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// A null resolutions argument writes nothing, not even an empty data_record_table element.
        /// Data elements without a record are skipped.
        /// </summary>
        public void AddXmlDataRecordTable(XmlTextWriter xmlWriter, ElementDataRecord.RecordResolutionsToGet resolutions )
        {
            if (resolutions == null)
                return;
            xmlWriter.WriteStartElement("data_record_table");
            for (int i = 0; i < this.TableData.Count; i++)
            {
                if (this.TableData[i].TheElementDataRecord != null)
                    this.TableData[i].TheElementDataRecord.AddXmlText(xmlWriter,resolutions);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes every config element; the help and license flags are passed through.
        /// </summary>
        private void AddXmlConfigTable(XmlTextWriter xmlWriter, bool gethelp, bool getLicInfo)
        {
            xmlWriter.WriteStartElement("config_table");
            for (int i = 0; i < this.TableConfig.Count; i++)
            {
                this.TableConfig[i].AddXMLText(xmlWriter, gethelp, getLicInfo);
            }
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes every control element, in the same way as the config table.
        /// </summary>
        private void AddXmlControlTable(XmlTextWriter xmlWriter, bool gethelp, bool getLicInfo)
        {
            xmlWriter.WriteStartElement("control_table");
            for (int i = 0; i < this.TableControl.Count; i++)
            {
                this.TableControl[i].AddXmlText(xmlWriter, gethelp, getLicInfo);
            }
            xmlWriter.WriteEndElement();
        }




        /// <summary>
        /// Refreshes the EquipmentConfig store from the live tables for this equipment, then for
        /// each sub-equipment depth-first; each level writes to its own EquipmentConfig.
        /// </summary>
        public void UpdateEquipmentConfigInfoRecursive()
        {
            this.UpdateEquipmentConfigDescriptionTable();
            this.UpdateEquipmentConfigAlarmTable();
            this.UpdateEquipmentConfigDataTable();
            this.UpdateEquipmentConfigConfigTable();
            this.UpdateEquipmentConfigControlTable();

            for (int i = 0; i < this.ListOfSubEquipment.Count ;i++)
            {
                this.ListOfSubEquipment[i].UpdateEquipmentConfigInfoRecursive();
            }
        }
	}

	 
}
