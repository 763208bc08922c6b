/*
 * Manages four power slots, two generators under Ean and two loads under Ean2, and the XML plan
 * commands sent for them. InitWithoutIdShifts registers the dashboard data, description,
 * configuration and control elements that bind those slots to the backing fields and to the
 * getter/setter callbacks. UpdateCommandRequest parses an incoming XML command, routes it by EAN
 * and unit name into that slot's day or intra-day request, and returns an XML reply. Refresh
 * evaluates each slot's power equation and picks its required power at the cached current time
 * from the intra-day plan, then the day plan, then the configured default. GetHealthCheckMessage
 * reports all four slots as XML, and ClearAllPlanning empties every stored plan.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;
using System.Xml;

using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.SiteMgr;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;
using ZalmeMex.SpecificLic.Syneno;
using ZalmeMex.Inventory;

namespace ZalmeMex.Features.Specific.Syneno
{
    /// <summary>
    /// Slots 1 and 2 are generators identified by Ean plus UnitName1 or UnitName2, and slots 3 and
    /// 4 are loads identified by Ean2 plus UnitName3 or UnitName4. Every per-slot field below
    /// follows this 1 to 4 numbering.
    /// </summary>
    public class LinkableSynenoMgr : LinkableCollectionWithSameStartId
    {
        public readonly DeviceInventory SiteMgr;

        /// <summary>
        /// Day plans for each slot, readonly, so requests for a slot are merged into the same
        /// object rather than replacing it.
        /// </summary>
        public readonly SynenoCommandRequest DayCommand1;
        public readonly SynenoCommandRequest DayCommand2;
        public readonly SynenoCommandRequest DayCommand3;
        public readonly SynenoCommandRequest DayCommand4;

        /// <summary>
        /// Intra-day plans stay null until the first intra-day request for their slot arrives. That
        /// first request object is then stored as is, and Refresh and ClearAllPlanning test for
        /// null before using them.
        /// </summary>
        public SynenoCommandRequest IntraDayCommand1;
        public SynenoCommandRequest IntraDayCommand2;
        public SynenoCommandRequest IntraDayCommand3;
        public SynenoCommandRequest IntraDayCommand4;

        /// <summary>
        /// Names which source Refresh used for the slot's required power: "IntraDay", "Day" or
        /// "Default".
        /// </summary>
        readonly EntString _planInUse1;
        readonly EntString _planInUse2;
        readonly EntString _planInUse3;
        readonly EntString _planInUse4;

        /// <summary>
        /// Required power chosen by Refresh for each slot, shown through EdRequestedPowerN.
        /// </summary>
        readonly EntFloatK _requiredPower1;
        readonly EntFloatK _requiredPower2;
        readonly EntFloatK _requiredPower3;
        readonly EntFloatK _requiredPower4;

        /// <summary>
        /// Configured fallback power that Refresh copies into the required power when neither plan
        /// has an entry for the current time.
        /// </summary>
        readonly EntFloatKCf _power1Default;
        readonly EntFloatKCf _power2Default;
        readonly EntFloatKCf _power3Default;
        readonly EntFloatKCf _power4Default;

        readonly EntFloatKCf _power1MaxPower;
        readonly EntFloatKCf _power2MaxPower;
        readonly EntFloatKCf _power3MaxPower;
        readonly EntFloatKCf _power4MaxPower;

        /// <summary>
        /// Measured power of each slot, overwritten on every Refresh with the result of the
        /// matching _evalPowerN equation and reported in the health check message.
        /// </summary>
        readonly EntFloatK _power1;
        readonly EntFloatK _power2;
        readonly EntFloatK _power3;
        readonly EntFloatK _power4;

        /// <summary>
        /// Configurable equations whose evaluated results become _power1 to _power4. They are
        /// exposed for editing through EcPowerEquationN.
        /// </summary>
        readonly ExpressionEvalEqu _evalPower1;
        readonly ExpressionEvalEqu _evalPower2;
        readonly ExpressionEvalEqu _evalPower3;
        readonly ExpressionEvalEqu _evalPower4;

        /// <summary>
        /// Identity strings used to route incoming commands and to fill XML replies. Ean covers
        /// slots 1 and 2, Ean2 covers slots 3 and 4. They are edited through the EdEan, EdEan2 and
        /// EdUnitNameN description elements, so changing one changes which requests are accepted.
        /// </summary>
        public string Ean;
        public string Ean2;
        public string UnitName1;
        public string UnitName2;
        public string UnitName3;
        public string UnitName4;

        public ElementDescription EdEan;
        public ElementDescription EdUnitName1;
        public ElementDescription EdUnitName2;
        public ElementDescription EdEan2;
        public ElementDescription EdUnitName3;
        public ElementDescription EdUnitName4;

        public ElementData EdRequestedPower1;
        public ElementData EdPower1;
        public ElementData EdPlanInUse1;

        public ElementConfig EcDefPower1;
        public ElementConfig EcMaxPower1;
        public ElementConfig EcPowerEquation1;


        public ElementData EdRequestedPower2;
        public ElementData EdPower2;
        public ElementData EdPlanInUse2;

        public ElementConfig EcDefPower2;
        public ElementConfig EcMaxPower2;
        public ElementConfig EcPowerEquation2;


        public ElementData EdRequestedPower3;
        public ElementData EdPower3;
        public ElementData EdPlanInUse3;

        public ElementConfig EcDefPower3;
        public ElementConfig EcMaxPower3;
        public ElementConfig EcPowerEquation3;


        public ElementData EdRequestedPower4;
        public ElementData EdPower4;
        public ElementData EdPlanInUse4;

        public ElementConfig EcDefPower4;
        public ElementConfig EcMaxPower4;
        public ElementConfig EcPowerEquation4;

        public ElementControl ECoClearAllPlanning;

        readonly CompasGlobals _compasGlobals;

        /// <summary>
        /// Plan entry currently in force for each slot, set by Refresh to the intra-day or day
        /// entry it picked, or to null when the default power is used.
        /// </summary>
        public SynenoCommandDetail EntryMotor1;
        public SynenoCommandDetail EntryMotor2;
        public SynenoCommandDetail EntryLoad1;
        public SynenoCommandDetail EntryLoad2;

        /// <summary>
        /// Builds every element in slot order, reusing strPtrWithParams as the subgroup label for
        /// each block. Generator 1 uses ids 10 to 12, generator 2 uses 20 to 22, load 1 uses 60 to
        /// 63, load 2 uses 70 to 73, and the EAN descriptions use 0 and 50. Each element is bound
        /// to a field or callback, so those fields must already exist when this runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]  protected override void InitWithoutIdShifts()
        {
            // **** Description ****
            EdEan = new ElementDescription(this, 0, CStrSpecSyneno.Ean, CStrSpecSyneno.PowerGenerators, CStrGeneral.General, GetEan, SetEan, "The EAN related to the power generator") { InDashboard = true };
            // The subgroup label is reassigned before each slot's block. Every element created in
            // a block takes the label that is current at that moment, so moving a reassignment
            // would move elements into the wrong subgroup.
            StrPtrWithParams strPtrWithParams = StrPtrWithParams.New(CStrSpecSyneno.PowerGeneratorX, 1);

            // **** Data ****
            
            EdRequestedPower1 = new ElementData(this, 10, StrPtrWithParams.New(CStrSpecSyneno.GeneratorXRequestedPower, 1), CStrSpecSyneno.PowerGenerators, strPtrWithParams, SomeEnum.Unit.kW, _requiredPower1, RecordMode.EnabledByDefault, "") { InDashboard = true };
            EdPower1 = new ElementData(this, 11, StrPtrWithParams.New(CStrSpecSyneno.GeneratorXPower, 1), CStrSpecSyneno.PowerGenerators, strPtrWithParams, SomeEnum.Unit.kW, _power1, RecordMode.EnabledByDefault, "") { InDashboard = true };
            EdPlanInUse1 = new ElementData(this, 12, StrPtrWithParams.New(CStrSpecSyneno.GeneratorPlanInUseX, 1), CStrSpecSyneno.PowerGenerators, strPtrWithParams, SomeEnum.Unit.None, _planInUse1, RecordMode.DisabledByDefault, "") { InDashboard = true };

            // Uses UnitXStrPtr with parameter 1 for generator 1. The load blocks continue the
            // count with 3 and 4, so the four unit-name labels stay distinct.
            EdUnitName1 = new ElementDescription(this, 10, StrPtrWithParams.New(CStrSpecSyneno.UnitXStrPtr, 1), CStrSpecSyneno.PowerGenerators, strPtrWithParams, GetUnitName1, SetUnitName1, "The Unit Name related to the power generator 1") { InDashboard = true };

            // **** Configuration ****
            EcDefPower1 = new ElementConfig(this, 10, StrPtrWithParams.New(CStrSpecSyneno.GeneratorXDefaultPower, 1), SomeEnum.Unit.kW, _power1Default, "", LicInfo.Syneno)
            { GroupPtr = CStrSpecSyneno.PowerGenerators, SubgroupPtr = strPtrWithParams };

            EcMaxPower1 = new ElementConfig(this, 11, StrPtrWithParams.New(CStrSpecSyneno.GeneratorXMaxPower, 1), SomeEnum.Unit.kW, _power1MaxPower, "", LicInfo.Syneno)
            { GroupPtr = CStrSpecSyneno.PowerGenerators, SubgroupPtr = strPtrWithParams };

            // Binds the equation object itself, so a configured expression is what Refresh
            // evaluates into _power1.
            EcPowerEquation1 = new ElementConfig(this, 12, StrPtrWithParams.New(CStrSpecSyneno.GeneratorXPowerEquation, 1), SomeEnum.Unit.None, _evalPower1, "", LicInfo.Syneno)
            { GroupPtr = CStrSpecSyneno.PowerGenerators, SubgroupPtr = strPtrWithParams };


            // Switches the subgroup label to generator 2 before its elements are built.
            strPtrWithParams = StrPtrWithParams.New(CStrSpecSyneno.PowerGeneratorX, 2);

            EdRequestedPower2 = new ElementData(this, 20, StrPtrWithParams.New(CStrSpecSyneno.GeneratorXRequestedPower, 2), CStrSpecSyneno.PowerGenerators, strPtrWithParams, SomeEnum.Unit.kW, _requiredPower2, RecordMode.EnabledByDefault, "") { InDashboard = true };
            EdPower2 = new ElementData(this, 21, StrPtrWithParams.New(CStrSpecSyneno.GeneratorXPower, 2), CStrSpecSyneno.PowerGenerators, strPtrWithParams, SomeEnum.Unit.kW, _power2, RecordMode.EnabledByDefault, "") { InDashboard = true };
            EdPlanInUse2 = new ElementData(this, 22, StrPtrWithParams.New(CStrSpecSyneno.GeneratorPlanInUseX, 2), CStrSpecSyneno.PowerGenerators, strPtrWithParams, SomeEnum.Unit.None, _planInUse2, RecordMode.DisabledByDefault, "") { InDashboard = true };

            EdUnitName2 = new ElementDescription(this, 20, StrPtrWithParams.New(CStrSpecSyneno.UnitXStrPtr, 2), CStrSpecSyneno.PowerGenerators, strPtrWithParams, GetUnitName2, SetUnitName2, "The Unit Name related to the power generator 2") { InDashboard = true };

            // **** Configuration ****
            EcDefPower2 = new ElementConfig(this, 20, StrPtrWithParams.New(CStrSpecSyneno.GeneratorXDefaultPower, 2), SomeEnum.Unit.kW, _power2Default, "", LicInfo.Syneno)
            { GroupPtr = CStrSpecSyneno.PowerGenerators, SubgroupPtr = strPtrWithParams };

            EcMaxPower2 = new ElementConfig(this, 21, StrPtrWithParams.New(CStrSpecSyneno.GeneratorXMaxPower, 2), SomeEnum.Unit.kW, _power2MaxPower, "", LicInfo.Syneno)
            { GroupPtr = CStrSpecSyneno.PowerGenerators, SubgroupPtr = strPtrWithParams };

            EcPowerEquation2 = new ElementConfig(this, 22, StrPtrWithParams.New(CStrSpecSyneno.GeneratorXPowerEquation, 2), SomeEnum.Unit.None, _evalPower2, "", LicInfo.Syneno)
            { GroupPtr = CStrSpecSyneno.PowerGenerators, SubgroupPtr = strPtrWithParams };


            // **** Description ****
            EdEan2 = new ElementDescription(this, 50, CStrSpecSyneno.EanConsumer, CStrSpecSyneno.PowerLoads, CStrGeneral.General, GetEan2, SetEan2, "The EAN related to the power consumer (loads)") { InDashboard = true };
            // Switches to load 1. EdEan2 above is created before this line but uses the general
            // subgroup, so it is not affected.
            strPtrWithParams = StrPtrWithParams.New(CStrSpecSyneno.PowerLoadX, 1);

            // **** Data ****

            EdRequestedPower3 = new ElementData(this, 60, StrPtrWithParams.New(CStrSpecSyneno.LoadXRequestedPower, 1), CStrSpecSyneno.PowerLoads, strPtrWithParams, SomeEnum.Unit.kW, _requiredPower3, RecordMode.EnabledByDefault, "") { InDashboard = true };
            EdPower3 = new ElementData(this, 61, StrPtrWithParams.New(CStrSpecSyneno.LoadXPower, 1), CStrSpecSyneno.PowerLoads, strPtrWithParams, SomeEnum.Unit.kW, _power3, RecordMode.EnabledByDefault, "") { InDashboard = true };
            EdPlanInUse3 = new ElementData(this, 62, StrPtrWithParams.New(CStrSpecSyneno.LoadPlanInUseX, 1), CStrSpecSyneno.PowerLoads, strPtrWithParams, SomeEnum.Unit.None, _planInUse3, RecordMode.DisabledByDefault, "") { InDashboard = true };

            // Parameter 3, not 1, keeps this label apart from generator 1's unit name, even though
            // the rest of this block uses load index 1.
            EdUnitName3 = new ElementDescription(this, 63, StrPtrWithParams.New(CStrSpecSyneno.UnitXStrPtr, 3), CStrSpecSyneno.PowerLoads, strPtrWithParams, GetUnitName3, SetUnitName3, "The Unit Name related to the power load 1") { InDashboard = true };

            // **** Configuration ****
            EcDefPower3 = new ElementConfig(this, 60, StrPtrWithParams.New(CStrSpecSyneno.LoadXDefaultPower, 1), SomeEnum.Unit.kW, _power3Default, "", LicInfo.Syneno)
            { GroupPtr = CStrSpecSyneno.PowerLoads, SubgroupPtr = strPtrWithParams };

            EcMaxPower3 = new ElementConfig(this, 61, StrPtrWithParams.New(CStrSpecSyneno.LoadXMaxPower, 1), SomeEnum.Unit.kW, _power3MaxPower, "", LicInfo.Syneno)
            { GroupPtr = CStrSpecSyneno.PowerLoads, SubgroupPtr = strPtrWithParams };

            EcPowerEquation3 = new ElementConfig(this, 62, StrPtrWithParams.New(CStrSpecSyneno.LoadXPowerEquation, 1), SomeEnum.Unit.None, _evalPower3, "", LicInfo.Syneno)
            { GroupPtr = CStrSpecSyneno.PowerLoads, SubgroupPtr = strPtrWithParams };


            // Switches to load 2 before its elements are built.
            strPtrWithParams = StrPtrWithParams.New(CStrSpecSyneno.PowerLoadX, 2);


            // **** Data ****

            EdRequestedPower4 = new ElementData(this, 70, StrPtrWithParams.New(CStrSpecSyneno.LoadXRequestedPower, 2), CStrSpecSyneno.PowerLoads, strPtrWithParams, SomeEnum.Unit.kW, _requiredPower4, RecordMode.EnabledByDefault, "") { InDashboard = true };
            EdPower4 = new ElementData(this, 71, StrPtrWithParams.New(CStrSpecSyneno.LoadXPower, 2), CStrSpecSyneno.PowerLoads, strPtrWithParams, SomeEnum.Unit.kW, _power4, RecordMode.EnabledByDefault, "") { InDashboard = true };
            EdPlanInUse4 = new ElementData(this, 72, StrPtrWithParams.New(CStrSpecSyneno.LoadPlanInUseX, 2), CStrSpecSyneno.PowerLoads, strPtrWithParams, SomeEnum.Unit.None, _planInUse4, RecordMode.DisabledByDefault, "") { InDashboard = true };

            EdUnitName4 = new ElementDescription(this, 73, StrPtrWithParams.New(CStrSpecSyneno.UnitXStrPtr, 4), CStrSpecSyneno.PowerLoads, strPtrWithParams, GetUnitName4, SetUnitName4, "The Unit Name related to the power load 2") { InDashboard = true };

            // **** Configuration ****
            EcDefPower4 = new ElementConfig(this, 70, StrPtrWithParams.New(CStrSpecSyneno.LoadXDefaultPower, 2), SomeEnum.Unit.kW, _power4Default, "", LicInfo.Syneno)
            { GroupPtr = CStrSpecSyneno.PowerLoads, SubgroupPtr = strPtrWithParams };

            EcMaxPower4 = new ElementConfig(this, 71, StrPtrWithParams.New(CStrSpecSyneno.LoadXMaxPower, 2), SomeEnum.Unit.kW, _power4MaxPower, "", LicInfo.Syneno)
            { GroupPtr = CStrSpecSyneno.PowerLoads, SubgroupPtr = strPtrWithParams };

            EcPowerEquation4 = new ElementConfig(this, 72, StrPtrWithParams.New(CStrSpecSyneno.LoadXPowerEquation, 2), SomeEnum.Unit.None, _evalPower4, "", LicInfo.Syneno)
            { GroupPtr = CStrSpecSyneno.PowerLoads, SubgroupPtr = strPtrWithParams };

            // Registers the Clear Planning control with id 5, grouped under power generators,
            // calling ClearAllPlanning when triggered.
            ECoClearAllPlanning = ElementControl(5, InternalStr.New("Clear Planning"), CStrSpecSyneno.PowerGenerators, null, ClearAllPlanning, "Clear Planning", null);
        }

        /// <summary>
        /// Handles one API call. path chooses the command kind and sb holds the XML body. The
        /// body's EAN and unitName choose the slot. The reply is built by the parsed request for
        /// matched commands, by GetResponseDoesNotMatch for unmatched ones, by
        /// GetResponseHealthCheck for health checks, and as an error element for unknown paths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public string UpdateCommandRequest(string path, string sb)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // Fragment conformance lets the body be parsed even if it is not a full document with
            // a single root and declaration. The reader is created before the path is checked, but
            // only the command branches read from it.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.IgnoreWhitespace = true;
            settings.IgnoreComments = true;
            XmlReader r = XmlReader.Create(new StringReader(sb), settings);

            // Logs every request before dispatch, including ones that end as invalid.
            _compasGlobals.LogMgr.LogApi.Notice("API REQUEST: " + path + " :\r\n" + sb);

            // Paths are compared exactly and case-sensitively, so "/syneno/DayCommand" falls
            // through to the invalid-request reply.
            if (path == "/Syneno/DayCommand")
            {
                SynenoCommandRequest ecr = new SynenoCommandRequest(r);
                // EAN and unit name are matched with ordinal string equality. Ean is tested before
                // Ean2, so a body whose EAN matches Ean but whose unitName matches neither
                // UnitName1 nor UnitName2 gets the does-not-match reply without the load slots
                // being checked.
                if (ecr.Ean == Ean)
                {
                    if (ecr.UnitName == UnitName1)
                    {
                        // Merges into the slot's long-lived day plan. The reply comes from the
                        // incoming request ecr, not from the merged plan.
                        DayCommand1.MergeWith(ecr);
                        string response = ecr.GetResponse();
                        _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + response);
                        return response;
                    }
                    else if (ecr.UnitName == UnitName2)
                    {
                        DayCommand2.MergeWith(ecr);
                        string response = ecr.GetResponse();
                        _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + response);
                        return response;
                    }
                }
                else if (ecr.Ean == Ean2)
                {
                    if (ecr.UnitName == UnitName3)
                    {
                        DayCommand3.MergeWith(ecr);
                        string response = ecr.GetResponse();
                        _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + response);
                        return response;
                    }
                    else if (ecr.UnitName == UnitName4)
                    {
                        DayCommand4.MergeWith(ecr);
                        string response = ecr.GetResponse();
                        _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + response);
                        return response;
                    }
                }
                // Reached when the EAN or unit name matched no slot. This reply is returned
                // without being logged.
                return GetResponseDoesNotMatch();
            }
            else if (path == "/Syneno/IntraDayCommand")
            {

                SynenoCommandRequest ecr2 = new SynenoCommandRequest(r);
                if (ecr2.Ean == Ean)
                {
                    if (ecr2.UnitName == UnitName1)
                    {
                        // The first intra-day request for a slot becomes the stored plan object
                        // itself, and later requests are merged into it. Slots 2 to 4 below follow
                        // the same pattern.
                        if (IntraDayCommand1 == null)
                        {
                            IntraDayCommand1 = ecr2;
                        }
                        else
                        {
                            IntraDayCommand1.MergeWith(ecr2);
                        }
                        string response = ecr2.GetResponse();
                        _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + response);
                        return response;
                    }
                    else if (ecr2.UnitName == UnitName2)
                    {
                        if (IntraDayCommand2 == null)
                        {
                            IntraDayCommand2 = ecr2;
                        }
                        else
                        {
                            IntraDayCommand2.MergeWith(ecr2);
                        }
                        string response = ecr2.GetResponse();
                        _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + response);
                        return response;
                    }
                }
                else if (ecr2.Ean == Ean2)
                {
                    if (ecr2.UnitName == UnitName3)
                    {
                        if (IntraDayCommand3 == null)
                        {
                            IntraDayCommand3 = ecr2;
                        }
                        else
                        {
                            IntraDayCommand3.MergeWith(ecr2);
                        }
                        string response = ecr2.GetResponse();
                        _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + response);
                        return response;
                    }
                    else if (ecr2.UnitName == UnitName4)
                    {
                        if (IntraDayCommand4 == null)
                        {
                            IntraDayCommand4 = ecr2;
                        }
                        else
                        {
                            IntraDayCommand4.MergeWith(ecr2);
                        }
                        string response = ecr2.GetResponse();
                        _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + response);
                        return response;
                    }
                }
                return GetResponseDoesNotMatch();
            }
            else if (path == "/Syneno/HealthCheckRequest")
            {

                // A health-check request needs no body and returns a fixed online status for Ean.
                string response = GetResponseHealthCheck();
                _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + response);
                return response;
            }
            // Any other path gets this fixed error element.
            string invalidResponse = "<ERROR>INVALID REQUEST</ERROR>";
            _compasGlobals.LogMgr.LogApi.Notice("API RESPONSE: " + path + " :\r\n" + invalidResponse);
            return invalidResponse;
        }

        /// <summary>
        /// Builds the rejection reply with commandsProcessed set to false. It always fills in Ean
        /// and UnitName1, whichever slot or EAN the request named. The boolean is lower-cased, so
        /// it reads "false" rather than "False".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] string GetResponseDoesNotMatch()
        {
            return "<CommandResponse>"+
                       "<EAN>"+Ean+"</EAN>"+
                       "<unitName>"+UnitName1+"</unitName>"+
                       "<commandsProcessed>"+false.ToString(StringMgr.TheCultureInfo).ToLower()+"</commandsProcessed>"+
                   "</CommandResponse>";
        }

        /// <summary>
        /// Health-check reply built by string concatenation. Online is always "true", and only Ean
        /// is reported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] string GetResponseHealthCheck()
        {
            return "<CommandResponse>" +
                       "<EAN>" + Ean + "</EAN>" +
                       "<Online>" + true.ToString(StringMgr.TheCultureInfo).ToLower() + "</Online>" +
                   "</CommandResponse>";
        }

        /// <summary>
        /// Writes an indented UTF-8 document with a standalone declaration: one HealthCheck root
        /// holding four HealthCheckMessage children, in slot order 1 to 4. Each child carries its
        /// EAN, unit name, Online set to true, and the slot's current power text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public MemoryStream GetHealthCheckMessage()
        {
            MemoryStream memoryStream = new MemoryStream();
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
            xmlTextWriter.Formatting = Formatting.Indented;
            xmlTextWriter.WriteStartDocument(true);
            xmlTextWriter.WriteStartElement("HealthCheck");
            // Fixed loop over the four slots. Each branch picks that slot's power text and unit
            // name, and the power comes from the most recent Refresh.
            for (int i = 1; i <= 4; i++)
            {
                string power = "";
                string unitName = "";
                if (i == 1)
                {
                    power = _power1.ValueString;
                    unitName = UnitName1;
                }
                else if (i == 2)
                {
                    power = _power2.ValueString;
                    unitName = UnitName2;
                }
                else if (i == 3)
                {
                    power = _power3.ValueString;
                    unitName = UnitName3;
                }
                else if (i == 4)
                {
                    power = _power4.ValueString;
                    unitName = UnitName4;
                }
                xmlTextWriter.WriteStartElement("HealthCheckMessage");

                xmlTextWriter.WriteStartElement("EAN");
                // Slots 1 and 2 are generators and report Ean, while slots 3 and 4 are loads and
                // report Ean2.
                if (i <= 2)
                {
                    xmlTextWriter.WriteString(Ean);
                }
                else
                {
                    xmlTextWriter.WriteString(Ean2);
                }
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("unitName");
                xmlTextWriter.WriteString(unitName);
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Online");
                xmlTextWriter.WriteString(true.ToString(StringMgr.TheCultureInfo).ToLower());
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteStartElement("Power");
                xmlTextWriter.WriteString(power);
                xmlTextWriter.WriteEndElement();

                xmlTextWriter.WriteEndElement();     // HealthCheckMessage
            }
            xmlTextWriter.WriteEndElement(); // HealthCheck
            xmlTextWriter.WriteEndDocument();
            xmlTextWriter.Flush();
            // Closing the writer also closes memoryStream. ToArray still returns the written bytes
            // after close, which is why the bytes are copied into a fresh stream here.
            xmlTextWriter.Close();
            byte[] bytes = memoryStream.ToArray();
            MemoryStream result = new MemoryStream();
            // Writing leaves the returned stream's Position at its end, so a caller must seek back
            // to 0 before reading it.
            result.Write(bytes, 0, bytes.Length);
            return result;
        }

        /// <summary>
        /// Updates the measured powers from their equations first, then picks each slot's required
        /// power. One cached timestamp is read once, so all four slots are resolved against the
        /// same instant.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public void Refresh()
        {
            _power1.Value = _evalPower1.GetFloatFromEval();
            _power2.Value = _evalPower2.GetFloatFromEval();
            _power3.Value = _evalPower3.GetFloatFromEval();
            _power4.Value = _evalPower4.GetFloatFromEval();

            DateTime now = TimeMgr.CachedNow;

            // Intra-day takes priority over day, and day over default. For example, if the
            // intra-day plan has no entry at now but the day plan has one of 250 kW, the required
            // power becomes 250, EntryMotor1 holds that entry, and the plan in use is "Day". The
            // other three slots below repeat this pattern.
            SynenoCommandDetail ecd = IntraDayCommand1 != null ? IntraDayCommand1.GetPlanAt(now) : null;
            if (ecd != null)
            {
                _requiredPower1.Value = ecd.Power;
                EntryMotor1 = ecd;
                _planInUse1.Value = "IntraDay";
            }
            else
            {
                SynenoCommandDetail ecd2 = DayCommand1.GetPlanAt(now);
                if (ecd2 != null)
                {
                    EntryMotor1 = ecd2;
                    _requiredPower1.Value = ecd2.Power;
                    _planInUse1.Value = "Day";
                }
                else
                {
                    // With no plan entry, the slot falls back to its configured default, and
                    // EntryMotor1 is cleared so no stale entry remains.
                    EntryMotor1 = null;
                    _requiredPower1.Value = _power1Default.Value;
                    _planInUse1.Value = "Default";
                }
            }
            SynenoCommandDetail ecd3 = IntraDayCommand2 != null ? IntraDayCommand2.GetPlanAt(now) : null;
            if (ecd3 != null)
            {
                _requiredPower2.Value = ecd3.Power;
                EntryMotor2 = ecd3;
                _planInUse2.Value = "IntraDay";
            }
            else
            {
                SynenoCommandDetail ecd4 = DayCommand2.GetPlanAt(now);
                if (ecd4 != null)
                {
                    EntryMotor2 = ecd4;
                    _requiredPower2.Value = ecd4.Power;
                    _planInUse2.Value = "Day";
                }
                else
                {
                    EntryMotor2 = null;
                    _requiredPower2.Value = _power2Default.Value;
                    _planInUse2.Value = "Default";
                }
            }
            SynenoCommandDetail ecd5 = IntraDayCommand3 != null ? IntraDayCommand3.GetPlanAt(now) : null;
            if (ecd5 != null)
            {
                _requiredPower3.Value = ecd5.Power;
                EntryLoad1 = ecd5;
                _planInUse3.Value = "IntraDay";
            }
            else
            {
                SynenoCommandDetail ecd6 = DayCommand3.GetPlanAt(now);
                if (ecd6 != null)
                {
                    EntryLoad1 = ecd6;
                    _requiredPower3.Value = ecd6.Power;
                    _planInUse3.Value = "Day";
                }
                else
                {
                    EntryLoad1 = null;
                    _requiredPower3.Value = _power3Default.Value;
                    _planInUse3.Value = "Default";
                }
            }
            SynenoCommandDetail ecd7 = IntraDayCommand4 != null ? IntraDayCommand4.GetPlanAt(now) : null;
            if (ecd7 != null)
            {
                _requiredPower4.Value = ecd7.Power;
                EntryLoad2 = ecd7;
                _planInUse4.Value = "IntraDay";
            }
            else
            {
                SynenoCommandDetail ecd8 = DayCommand4.GetPlanAt(now);
                if (ecd8 != null)
                {
                    EntryLoad2 = ecd8;
                    _requiredPower4.Value = ecd8.Power;
                    _planInUse4.Value = "Day";
                }
                else
                {
                    EntryLoad2 = null;
                    _requiredPower4.Value = _power4Default.Value;
                    _planInUse4.Value = "Default";
                }
            }
        }

       /// <summary>
       /// The getters and setters below are the callbacks bound to the EAN and unit-name
       /// description elements. Each setter stores its value without any check and always returns
       /// Ok.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)] string GetEan()
        {
            return Ean;
        }

       [MethodImpl(MethodImplOptions.NoInlining)] SomeEnum.SetValueCode SetEan(string value)
        {
            Ean = value;
            return SomeEnum.SetValueCode.Ok;
        }

       [MethodImpl(MethodImplOptions.NoInlining)] string GetUnitName1()
        {
            return UnitName1;
        }

       /// <summary>
       /// A new UnitName1 takes effect on the next UpdateCommandRequest, so requests using the old
       /// name then get the does-not-match reply.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)] SomeEnum.SetValueCode SetUnitName1(string value)
       {
           UnitName1 = value;
           return SomeEnum.SetValueCode.Ok;
        }

       [MethodImpl(MethodImplOptions.NoInlining)] string GetUnitName2()
        {
            return UnitName2;
        }

       [MethodImpl(MethodImplOptions.NoInlining)] SomeEnum.SetValueCode SetUnitName2(string value)
        {
            UnitName2 = value;
            return SomeEnum.SetValueCode.Ok;
        }

       [MethodImpl(MethodImplOptions.NoInlining)] string GetEan2()
        {
            return Ean2;
        }

       /// <summary>
       /// Sets the EAN that load slots 3 and 4 are matched against.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)] SomeEnum.SetValueCode SetEan2(string value)
        {
            Ean2 = value;
            return SomeEnum.SetValueCode.Ok;
        }

       [MethodImpl(MethodImplOptions.NoInlining)] string GetUnitName3()
       {
           return UnitName3;
       }

       [MethodImpl(MethodImplOptions.NoInlining)] SomeEnum.SetValueCode SetUnitName3(string value)
       {
           UnitName3 = value;
           return SomeEnum.SetValueCode.Ok;
       }

       [MethodImpl(MethodImplOptions.NoInlining)] string GetUnitName4()
       {
           return UnitName4;
       }

       [MethodImpl(MethodImplOptions.NoInlining)] SomeEnum.SetValueCode SetUnitName4(string value)
       {
           UnitName4 = value;
           return SomeEnum.SetValueCode.Ok;
       }

       /// <summary>
       /// Callback for the Clear Planning control; param is not used. It clears the day and
       /// existing intra-day plans of each slot in order. Intra-day objects are cleared but not set
       /// to null, so later intra-day requests are merged into the cleared object.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)] SomeEnum.SetValueCode ClearAllPlanning(string param)
        {
            try
            {
                DayCommand1.Clear();
                if (IntraDayCommand1 != null) IntraDayCommand1.Clear();

                DayCommand2.Clear();
                if (IntraDayCommand2 != null) IntraDayCommand2.Clear();

                DayCommand3.Clear();
                if (IntraDayCommand3 != null) IntraDayCommand3.Clear();

                DayCommand4.Clear();
                if (IntraDayCommand4 != null) IntraDayCommand4.Clear();
            }
            catch (Exception e)
            {
                _compasGlobals.LogMgr.LogStringsExceptions.Exception(e);
                return SomeEnum.SetValueCode.CommandError;
            }
            return SomeEnum.SetValueCode.CommandExecuted;
        }
    }
}
