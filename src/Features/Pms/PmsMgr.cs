/*
 * Keeps the registry of power-management features and plugins, and decides which features run, on
 * its own scheduler thread named "PMS". Two configuration entries drive it: the
 * semicolon-separated list of enabled features, and the selected plugin name. Both lead to
 * OnChangePmsFeaturesEnabledList, which starts the listed features plus those of the selected
 * plugin and stops every other running feature. Names not yet registered are skipped, so features
 * and plugins must be registered before these entries change.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.License;
using Unit = ZalmeMex.Elements.Unit;

namespace ZalmeMex.Features.Pms
{
    public class PmsMgr : ScheduledFunctions, IPmsManager, ICompasFeature
    {
        private readonly Dictionary<string, IPmsFeature> _pmsFeatures;
        private readonly Dictionary<string, IPlugin> _plugins;
        private readonly EntStringCfWithTrigger _listOfEnabled;

        public override string FeatureDescription() { return "Generic holder for Power Management System implementation, allowing enabling of specific features"; }

        #region Cst settings

        public ElementConfig Ec09Plugin;
        public ElementConfig Ec10EnabledFeatures;
        public EntStringListCf EntSelectedPlugin;

        #endregion

        /// <summary>
        /// Stays null until OnChangePlugin finds the selected name among the registered plugins;
        /// while it is null, no plugin features are added.
        /// </summary>
        public IPlugin SelectedPlugin { get; private set;}
        public void InitListOfEnabled (string val)
        {
            _listOfEnabled.SetFromString(val);
        }
        public void IniPluginEnabled(string val)
        {
            EntSelectedPlugin.SetFromString(val);
        }

        /// <summary>
        /// Returns null both for an unknown name and for a known feature that is not running, so
        /// callers cannot tell the two apart.
        /// </summary>
        public IPmsFeature GetPmsFeatureInEnabled(string featureName)
        {
            if (_pmsFeatures.ContainsKey(featureName) && _pmsFeatures[featureName].Enabled)
            {
                return _pmsFeatures[featureName];
            }
            return null;
        }
        

        /// <summary>
        /// The None plugin is registered before EntSelectedPlugin is built, so the default value
        /// "None" is already a known plugin name.
        /// </summary>
        public PmsMgr(CompasGlobals compasGlobals) : base(compasGlobals,"PMS",200, ThreadPriority.AboveNormal)
        {
            _pmsFeatures = new Dictionary<string, IPmsFeature>();
            _plugins = new Dictionary<string, IPlugin>();
            InitLogger("PMS", 200);
            SelectedPlugin = null;
            _listOfEnabled = new EntStringCfWithTrigger("", OnChangePmsFeaturesEnabledList);
            RegisterPlugin(new PluginNone());
            EntSelectedPlugin = new EntStringListCf("None", GetPluginNames, OnChangePlugin).WithPreCheck(PreCheckPlugin);
        }

        /// <summary>
        /// Checks a plugin name before it is accepted. An unknown name gives CommandError, and a
        /// plugin whose RequiredLicence option the licence lacks gives NeedLicense; both come with
        /// a readable message.
        /// </summary>
        SetValueCode PreCheckPlugin(string newValue)
        {
            if (_plugins.ContainsKey(newValue))
            {
                LicInfo lic = _plugins[newValue].RequiredLicence();
                if (CompasGlobals.MyLicense.HasOption(lic))
                {
                    return SetValueCode.Ok;
                }
                else
                {
                    return SetValueCode.NeedLicense.WithInfo("The '" + _plugins[newValue].Name + "' plugin can only be selected with the '" + lic.Name + "' license option.");
                }
            }
            return SetValueCode.CommandError.WithInfo("Plugin '" + newValue + "' does not exist.");
        }

        public EnergySystem Es { get { return CompasGlobals.Site.EnergySystem1; } }

        /// <summary>
        /// Example: with the list "A;B;C", where A is internal-only and C is not registered, only
        /// "B" is kept and written back. If the selected plugin then names A, A is added anyway, so
        /// plugin features run even when internal-only. Each kept name that is not running is
        /// initialised and started, and each running feature not kept is stopped. The dashboard
        /// override becomes OverrideTrue if any kept name is registered, otherwise Default.
        /// </summary>
        private void OnChangePmsFeaturesEnabledList()
        {
            EDisplayInDashboard overrideDashboard = EDisplayInDashboard.Default;
            var toEnableList = new List<string>(_listOfEnabled.Value.Split(';'));
            var listOfEnabled = new List<string>();
            foreach (var enableName in toEnableList)
            {
                if (_pmsFeatures.ContainsKey(enableName) && _pmsFeatures[enableName].InternalOnly == false)
                {
                    //only enable non internal features
                    listOfEnabled.Add(enableName);
                }
                
            }
            // The list is written back before the plugin names are appended, so plugin features
            // are not added to the stored list.
            _listOfEnabled.Value = SomeFunctions.ConcatListSemicolon(listOfEnabled); //back to semicolon to avoid issue with internal only feature changing persistent configuration

            if (SelectedPlugin != null)
            {
                foreach (var selectedPluginFeature in SelectedPlugin.AssociatedPmsFeatureNames)
                {
                    listOfEnabled.Add(selectedPluginFeature);
                }
            }
            foreach (var enabled in listOfEnabled)
            {
                if (_pmsFeatures.ContainsKey(enabled))
                {
                    // Features that are already running are left alone, so processing the list
                    // again does not restart them. A start refused by the licence is retried the
                    // next time the list is processed.
                    if (_pmsFeatures[enabled].Enabled == false)
                    {
                        _pmsFeatures[enabled].Init(this);
                        _pmsFeatures[enabled].StartFeature();
                    }
                    overrideDashboard = EDisplayInDashboard.OverrideTrue;
                }
            }
            foreach (var feature in _pmsFeatures)
            {
                if (listOfEnabled.Contains(feature.Key) == false && feature.Value.Enabled)
                {
                    feature.Value.StopFeature();
                }
            }
            Es.DisplayInDashboardOverride = overrideDashboard;
        }

        #region EquInit
        protected override void InitFeature()
        {
            // ReSharper disable once InconsistentNaming
            Ec09Plugin = new ElementConfig(Es, 09, CStrGeneric.Plugin, CStrGeneric.PowerManagement, null,
                                                  Unit.None, EntSelectedPlugin, "Power management plugins provide dedicated infrastructure monitoring and control generally-available capabilities.", LicInfo.EquipmentPackGardera);
            // ReSharper disable once InconsistentNaming
            Ec10EnabledFeatures = new ElementConfig(Es, 10, CStrGeneric.EnabledFeatures, CStrGeneric.PowerManagement,
                                                    null,
                                                  Unit.None, _listOfEnabled, "Power management features provide dedicated infrastructure monitoring and control selectively-available capabilities.", LicInfo.PowerManagement);

        }
        #endregion

        public List<string> GetPluginNames()
        {
            return new List<string>(_plugins.Keys);
        }

        /// <summary>
        /// An unknown name keeps the previous SelectedPlugin. The list is processed either way, so
        /// switching plugins stops the old plugin's features and starts the new one's.
        /// </summary>
        private void OnChangePlugin()
        {
            if (_plugins.ContainsKey( EntSelectedPlugin.Value))
            {
                SelectedPlugin = _plugins[EntSelectedPlugin.Value];
            }
            OnChangePmsFeaturesEnabledList();
        }

        /// <summary>
        /// Names are dictionary keys, so a second feature with the same name throws. Registering a
        /// feature does not start it; it waits until the list is next processed.
        /// </summary>
        public void RegisterFeature(IPmsFeature iPms)
        {
            _pmsFeatures.Add(iPms.Name,iPms);
        }
        /// <summary>
        /// A duplicate plugin name throws. Only registered names pass PreCheckPlugin and appear in
        /// GetPluginNames.
        /// </summary>
        public void RegisterPlugin(IPlugin plugin)
        {
            _plugins.Add(plugin.Name, plugin);
        }
        /// <summary>
        /// Builds a fresh snapshot on each call, with one entry per registered feature,
        /// internal-only ones included.
        /// </summary>
        public List<PmsFeatureInfo> GetFeatureInfos()
        {
            List<PmsFeatureInfo> featureInfos = new List<PmsFeatureInfo>();
            foreach (var pmsFeature in _pmsFeatures.Values)
            {
                featureInfos.Add(new PmsFeatureInfo(pmsFeature));}
            return featureInfos;
        }
    }
}
