/*
 * Reboots the controller on request or on a cron schedule. Control elements 1 to 3 and the
 * periodic cron check all call RebootCompasAsync, which lets only one reboot start and does the
 * work on its own thread. The cron rule and its parsed schedule are static, so every instance
 * shares one schedule, edited through configuration element 150. Alarm 11 reports when a reboot is
 * needed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using ZalmeMex.CStr;
using ZalmeMex.Collections;
using NCrontab;
using ZalmeMex.EquipmentProxy;
using ZalmeMex.Elements;
using static ZalmeMex.Elements.SomeEnum;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Feature;
using static ZalmeMex.WebSrv.Content.HtmlV2.HtmlV2Wizards;
using ZalmeMex.Features.License;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Threads;
using ZalmeMex.Features.Time;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Devices;

namespace ZalmeMex.Features.Reboot
{
    public class RebootMgr : CompasFeature
    {
        /// <summary>
        /// Only read by alarm 11 here; setting it does not reboot anything by itself.
        /// </summary>
        public bool MustReboot;
        /// <summary>
        /// Set by RebootCompasAsync and never cleared in this class, so once a reboot has started
        /// every later request is ignored.
        /// </summary>
        private bool _rebootOnGoing;

        static CrontabSchedule _rebootCronSchedule = null;
        static string _rebootCronRule = string.Empty;
        public EntBoolCf EntAllowTechnicalMaintenanceFactoryResetProcess;
        public EntBoolCf EntAllowTechnicalMaintenanceDowngradeProcess;

        ElementConfig _cronReboot;
        public override string FeatureDescription()
        {
            return "Manage clean reboot of the monitoring, saving required files";
        }
        public RebootMgr(CompasGlobals compasGlobals)
            : base(compasGlobals, "Reboot Mgr", null)
        {
            // Both maintenance permissions default to true. They are exposed as elements 152 and
            // 153 only when BindCf150To153 is asked to.
            EntAllowTechnicalMaintenanceFactoryResetProcess = new EntBoolCf(true);
            EntAllowTechnicalMaintenanceDowngradeProcess = new EntBoolCf(true);
        }
        protected override void InitFeature()
        {
            // Runs on the shared scheduler every 30000 ms, so a due cron time is noticed within
            // about half a minute.
            CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Scheduled Reboot Mgr", CheckIfWeNeedToRebootAutomatically, 30000); //every 30s;
        }

        public bool RebootOnGoing { get { return _rebootOnGoing; } }
        public void RebootCompasAsync(bool saveRecords, bool saveConfig)
        {
            // The flag is checked and set before the thread is created, so a second call during
            // the reboot wait returns at once.
            if (_rebootOnGoing) return;

            _rebootOnGoing = true;
            Thread t = CompasThreads.CreateThread(() => RebootCompas(saveRecords, saveConfig), "Reboot Compas");
            t.Start();
        }



        /// <summary>
        /// Steps run in order: the config is saved first, then the reboot event is added before
        /// events are forced out, then records are saved, then there is a 10 s pause before
        /// HardResetOrReboot. The feature notice and the reset command for DC system 1 run only if
        /// that call returns.
        /// </summary>
        private void RebootCompas(bool saveRecords, bool saveConfig)
        {
            if (saveConfig)
            {
                CompasGlobals.ConfigurationMgr.SaveConfig(false);
            }
            CompasGlobals.Site.AddEvent(ElementEvent.NewInformation(CStrSite.CompasIsRebooting, CStrGeneric.Controller, null, SeverityType.Major));
            CompasGlobals.XmlGenerator.ForceEventsSaveSync(false);
            if (saveRecords)
            {
                CompasGlobals.XmlGenerator.SaveRecords("", false);
            }
            Thread.Sleep(10000);
            PlatformMgr.OsPlatformInterface.HardResetOrReboot();
            CompasGlobals.FeatureMgr.OnResetOrReboot();
            // The reset command is sent only when DC system key 1 exists and its proxy is a
            // ProxyDcSystemCar; otherwise nothing more happens.
            if (CompasGlobals.Site.EnergySystem1.DicoDcSystems.ContainsKey(1))
            {
                var proxy = CompasGlobals.Site.EnergySystem1.DicoDcSystems[1].Proxy as ProxyDcSystemCar;
                if (proxy != null) proxy.CmdResetCompas();
            }
        }

        
        /// <summary>
        /// A reboot fires when the next occurrence after one minute ago is not later than now.
        /// Example, rule "0 3 * * *": at 03:00:20 the next time after 02:59:20 is 03:00:00, which
        /// is not later than now, so it reboots. At 03:01:10 the next time after 03:00:10 is the
        /// next day, so it does not. The 5-minute uptime guard also stops a freshly rebooted
        /// controller from matching the same minute again.
        /// </summary>
        private void CheckIfWeNeedToRebootAutomatically()
        {
            if (TimeMgr.GetUpTime() < new TimeSpan(0, 5, 0)) return; //we don't want to restart compas asap on boot ,so wait a few minutes, in case of a config change
            if (_rebootOnGoing) return; //no time to lose
            if (_rebootCronSchedule != null)
            {
                if (_rebootCronSchedule.GetNextOccurrence(TimeMgr.CachedNow.AddMinutes(-1)) <= TimeMgr.CachedNow)
                {
                    CompasGlobals.Site.AddEvent(ElementEvent.NewInformation(CStrSite.CompasIsRebootingCronRule, CStrGeneric.Controller, null, SeverityType.Major));
                    RebootCompasAsync(true, true);
                }
            }
        }


        static string RebootCronRule
        {
            get { return _rebootCronRule; }
        }

        /// <summary>
        /// An empty or null rule disables automatic reboot. A rule starting with "*" is refused without
        /// changing the current rule. A parse error returns InvalidData and keeps the previous
        /// rule.
        /// </summary>
        static SetValueCode SetRebootCronScheduleFromString(string rule)
        {
            if (string.IsNullOrEmpty(rule))
            {
                _rebootCronRule = string.Empty;
                _rebootCronSchedule = null;
                return SetValueCode.Ok; //stop automatic reboot is authorized
            }
            if (rule.TrimStart().StartsWith("*"))
            {
                // this is a user error..always start cron rule with *..
                return SetValueCode.CommandCanceled;
            }
            try
            {
                // Parse uses NCrontab's default five fields (minute, hour, day, month, weekday);
                // for example "0 3 * * *" means 03:00 every day.
                _rebootCronSchedule = CrontabSchedule.Parse(rule);
                _rebootCronRule = rule;
                return SetValueCode.Ok;
            }
            catch (Exception)
            {
                return SetValueCode.InvalidData;
            }

        }

        public void BindCf150To153(Equipment bindedEqu, bool withAllowFactoryResetProcessAndDowngradeConfig)
        {
            // Element 150 reads and writes the static rule through RebootCronRule and
            // SetRebootCronScheduleFromString. Binding it on more than one equipment therefore
            // edits the same schedule, and _cronReboot keeps only the last element bound.
            _cronReboot = new ElementConfig(bindedEqu, 150, CStrSite.AutomaticReboot, CStrGeneric.Controller, CStrSite.Reboot, Elements.Unit.NoneString,
                () => RebootCronRule, SetRebootCronScheduleFromString, "Cron rules used in order to restart automatically the controller. Before rebooting configuration, events and data records are saved.", string.Empty) { Wizard = new WizardInfo(WizardPages.CronRuleWizard, "cron_element=/site/config_table/config/150") };

            // Elements 152 and 153 are only created when asked for, and no reference to them is
            // kept here.
            if (withAllowFactoryResetProcessAndDowngradeConfig)
            {
                new ElementConfig(bindedEqu, 152, CStrSite.AllowTechnicalDowngradeProcess, CStrGeneric.Controller, CStrGeneric.Maintenance, Elements.Unit.NoneBool,
                    EntAllowTechnicalMaintenanceDowngradeProcess, string.Empty);
                new ElementConfig(bindedEqu, 153, CStrSite.AllowTechnicalFactoryResetProcess, CStrGeneric.Controller, CStrGeneric.Maintenance, Elements.Unit.NoneBool,
                   EntAllowTechnicalMaintenanceFactoryResetProcess, string.Empty);
            }
        }
        public void BindCt1To3(Equipment bindedEqu)
        {
            // Each control returns CommandExecuting at once, and its callback does not look at
            // cbVal. Element 1 saves records only, element 2 saves config and records, and element
            // 3 saves neither.
            bindedEqu.ElementControl(1, CStrSite.RebootController, CStrGeneric.Controller, CStrSite.Reboot,
                            cbVal => { RebootCompasAsync(true, false); return SetValueCode.CommandExecuting; },
                            "Writing a '1' to this control element will reboot the monitoring. Events and Records will be saved.", null);

            bindedEqu.ElementControl(2, CStrSite.SaveConfigurationAndRebootController, CStrGeneric.Controller, CStrSite.Reboot,
                            cbVal => { RebootCompasAsync(true, true); return SetValueCode.CommandExecuting; },
                            "Writing a '1' to this control element will first save the actual configuration and will reboot the monitoring after.", null);

            bindedEqu.ElementControl(3, CStrSite.RebootControllerWithoutSavingRecords, CStrGeneric.Controller, CStrSite.Reboot,
                            cbVal => { RebootCompasAsync(false, false); return SetValueCode.CommandExecuting; },
                            "Writing a '1' to this control element will reboot the monitoring without saving records", null);
        }
        public void BindEa11(Equipment bindedEqu)
        {
            // Active while any of three conditions holds: the time zone changed, MustReboot is
            // set, or the site proxy reports a duplicate node.
            ElementAlarm ea11 = new ElementAlarm(bindedEqu, 11, CStrSite.ControllerRebootRequired, CStrGeneric.Controller,
                    CStrSite.Reboot, SeverityType.Major, 0, () => CompasGlobals.TimeMgr.MustRebootBecauseTimeZoneChanged || MustReboot || CompasGlobals.Site.ProxyS.DuplicateNodeAlarm(),
                    "This alarm is active if the system should be rebooted for some reason : Timezone changed, Duplicate node ID, Specific id of MCU changed, OS update, CAN related change, ...");
            ea11.Fixing = "Reboot system";
        }
    }

}
