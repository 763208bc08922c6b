/*
 * Keeps the monitoring configuration persisted and exposes whether it still needs saving.
 * ConfigurationMgr, a CompasFeature, loads the startup files when initialised and registers
 * controls 20 and 21 and alarm 15 on an equipment passed in. It saves through the global
 * XmlGenerator. A successful save clears ConfigurationMustBeSaved, which is what alarm 15 reads,
 * then runs the optional after-save callback and posts a site event. ElementAttributesParser reads
 * and checks the id, name, group, subgroup and level attributes of one XML element.
 */
using System;
using System.Xml;
using ZalmeMex.Elements;
using ZalmeMex.Features.Strings;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Can;
using ZalmeMex.CStr;


namespace ZalmeMex.Features.Configuration
{
    public class ConfigurationMgr : Feature.CompasFeature
    {
        public ConfigurationMgr(CompasGlobals compasGlobals)
            : base(compasGlobals, "Configuration Mgr")
        {
            // The site configuration object is created once with no parent and number 1, and is
            // readonly afterwards.
            SiteConfig = new EquipmentConfig(CompasGlobals, null, EquStdInfo.InfoSite, 1);
        }

        public override string FeatureDescription()
        {
            return "Manage the storage of the configuration in ETSI ES-202-336 XML format";
        }

        protected override void InitFeature()
        {
            CompasGlobals.LogMgr.Logger.NoticeAccurate("Loading Flash Files");
            StartupFilesLoader.LoadAllFilesAtStartup(CompasGlobals);
        }
        #region Public functions


        public readonly EquipmentConfig SiteConfig;

        /// <summary>
        /// Save the configuration
        /// </summary>
        /// <param name="clean"></param>
        public void SaveConfig(bool clean)
        {
            // Only a true result from SaveConfiguration clears the pending-save flag and runs the
            // callback. A failure posts its own event and leaves the flag set, so alarm 15 stays
            // active.
            if (CompasGlobals.XmlGenerator.SaveConfiguration())
            {
                CompasGlobals.ConfigurationMustBeSaved = false;
                if (DelAfterSaveXmlConfig != null)
                    DelAfterSaveXmlConfig();
                CompasGlobals.Site.AddEvent(ElementEvent.NewInformation(CStrSite.ConfigurationSaved, CStrGeneric.Controller, null, SomeEnum.SeverityType.None));
            }
            else
            {
                CompasGlobals.Site.AddEvent(ElementEvent.NewInformation(CStrSite.ErrorWhileSavingConfiguration, CStrGeneric.Controller, null, SomeEnum.SeverityType.None));
            }
        }


        /// <summary>
        /// Bind 20 and 21 controls on the Site
        /// </summary>
        public void BindCt20To21(Equipment bindedEqu)
        {
            // Control 20 runs Save2 and control 21 runs Save1. Both handlers call SaveConfig and
            // differ only in the clean argument they pass.
            bindedEqu.ElementControl(20, CStrSite.CleanAndSaveXmlUserConfiguration, CStrGeneric.Controller, CStrSite.Save, Save2, "Writing a '1' to this control element will remove the configuration sections related to missing equipments, than save all the configuration of all the connected equipment in a XML format. This file is read when the monitoring is starting in order to configure the monitoring. This file is also accessible trough the FTP server or can be downloaded trough the web interface.");
            bindedEqu.ElementControl(21, CStrSite.SaveXmlUserConfiguration, CStrGeneric.Controller, CStrSite.Save, Save1, "Writing a '1' to this control element will save all the configuration of all the connected (or previously connected) equipment in a XML format. This file is read when the monitoring is starting in order to configure the monitoring. This file is also accessible trough the FTP server or can be downloaded trough the web interface.");
        }

        /// <summary>
        /// Bind 15 alarm on site
        /// </summary>
        /// <param name="bindedEqu"></param>
        public void BindAl15(Equipment bindedEqu)
        {
            // Alarm 15 is active while AlarmReliability returns true, that is, from a
            // configuration change until the next successful SaveConfig.
            ElementAlarm al = new ElementAlarm(bindedEqu, 15, CStrSite.LastConfigurationChangesUnsaved, CStrGeneric.Controller, CStrSite.Save, 
                SomeEnum.SeverityType.Warning, 0, AlarmReliability, "This alarm is active if the configuration has been modified but not yet saved.");
            al.Fixing = "Go to control to click on 'Save XML User Configuration'";
        }

        /// <summary>
        /// Save command '1' on site control 20
        /// </summary>
        SomeEnum.SetValueCode Save2(string value)
        {
            // Any written value triggers the save, and CommandExecuted is returned whatever the
            // save outcome. A failure shows only as the site event posted by SaveConfig.
            SaveConfig(true);
            return SomeEnum.SetValueCode.CommandExecuted;
        }
        /// <summary>
        /// Save command '1' on site control 21
        /// </summary>
        SomeEnum.SetValueCode Save1(string value)
        {
            SaveConfig(false);
            return SomeEnum.SetValueCode.CommandExecuted;
        }

        /// <summary>
        /// Check if config is modified or not
        /// </summary>
        bool AlarmReliability()
        {
            return CompasGlobals.ConfigurationMustBeSaved;
        }

        #endregion
        /// <summary>
        /// Null unless a caller assigns it. It is invoked only after a successful save, before the
        /// ConfigurationSaved event is posted.
        /// </summary>
        public DelegateAfterSaveXmlConfig DelAfterSaveXmlConfig;
        public delegate void DelegateAfterSaveXmlConfig();
    }

    /// <summary>
    /// Element attributes parse and validation helper
    /// </summary>
    public class ElementAttributesParser
    {
        public string IdStr;
        public string NameStr;
        public string GroupStr;
        public string SubgroupStr;
        public string StringViewLevel;
        public string StringAdvancedLevel;

        public IStrPtr NamePtr;
        public IStrPtr GroupPtr;
        public IStrPtr SubgroupPtr;

        public uint Id;
        public bool IdValid;

        public int ViewLevel;
        public bool ViewLevelValid;

        public int AdvancedLevel;
        public bool AdvancedLevelValid;

        public void Init(XmlReader reader)
        {
            // Resetting the flags first means an absent view_level or advanced_level reads as
            // invalid. ViewLevel and AdvancedLevel keep whatever the previous Init left.
            ViewLevelValid = false;
            AdvancedLevelValid = false;

            IdStr = reader.GetAttribute("id");
            NameStr = reader.GetAttribute("name");

            GroupStr = reader.GetAttribute("group");
            SubgroupStr = reader.GetAttribute("subgroup");

            StringViewLevel = reader.GetAttribute("view_level");
            StringAdvancedLevel = reader.GetAttribute("advanced_level");

            // Id is mandatory. If it fails to parse, Init throws after the string fields are
            // already updated, leaving the three pointers from the previous call.
            IdValid = SomeFunctions.TryParseAndWriteUInt(IdStr, ref Id, 0, uint.MaxValue);
            if (!IdValid)
            {
                throw new Exception("Invalid Id");
            }

            if (StringViewLevel != null)
            {
                // Levels are parsed with bounds -10 and 10, and the matching Valid flag holds the
                // parse result.
                ViewLevelValid = SomeFunctions.TryParseAndWriteInt(StringViewLevel, ref ViewLevel, true, -10, 10);
            }
            if (StringAdvancedLevel != null)
            {
                AdvancedLevelValid = SomeFunctions.TryParseAndWriteInt(StringAdvancedLevel, ref AdvancedLevel, true, -10, 10);
            }

            // An absent or empty group or subgroup gives a null pointer. The name is converted
            // even when its attribute is absent.
            if (!string.IsNullOrEmpty(GroupStr))
                GroupPtr = StrPtr.NewCheckForParams(GroupStr);
            else GroupPtr = null;

            if (!string.IsNullOrEmpty(SubgroupStr))
                SubgroupPtr = StrPtr.NewCheckForParams(SubgroupStr);
            else SubgroupPtr = null;

            NamePtr = StrPtr.NewCheckForParams(NameStr);
        }
    }
}
