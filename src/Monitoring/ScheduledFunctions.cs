/*
 * Builds and drives the controller's periodic tasks. Init creates ScheduledFunction entries for
 * CAN refresh and management, LED status, slow housekeeping, data-record shifting and event
 * posting. It adds emulation, Lua loop checks and the HP test only when the mode or license
 * allows, and those fields stay null otherwise. ProcessScheduledTasks is called repeatedly from
 * outside and asks each entry, in insertion order, whether it is due. Most task bodies forward to
 * objects held in the shared CompasGlobals instance, and CheckProcessDataRecords cascades second,
 * minute, hour and day shifts of the element data records.
 */
namespace ZalmeMex.Monitoring
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using ZalmeMex.Registration;
    using ZalmeMex.Skins;
    using ZalmeMex.Debug;
    using ZalmeMex.DeviceList;
    using ZalmeMex.Elements;
    using ZalmeMex.XmlEvents;
    using ZalmeMex.Utils;
    using System.Text;
    using ZalmeMex.WebSrv;
    using System.Diagnostics;
    using ZalmeMex.Tcp;

using ZalmeMex.OneWire;

    using ZalmeMex.Emulation;

    /// <summary>
    /// This class managed all timed tasks
    /// </summary>
    public class ScheduledFunctions
    {
        public ScheduledFunction RefreshCanDevices;
        public ScheduledFunction RefreshLedAndStatus;
        public ScheduledFunction RefreshEmulation;
        public ScheduledFunction RefreshSlowTasks;
        public ScheduledFunction ManageCanDevices;
        public ScheduledFunction ManageDataRecords;
        public ScheduledFunction PostEvents;
        public ScheduledFunction TestHp;
        public ScheduledFunction LuaLoopSurvey;

        private readonly CompasGlobals _compasGlobals;
        /// <summary>
        /// Insertion order here is the order in which tasks are checked and listed.
        /// </summary>
        private readonly List<ScheduledFunction> _scheduledFunctions;
        private uint _secondBetweenTwoPost;
        private int _slowCounter;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScheduledFunctions"/> class.
        /// </summary>
        /// <param name="compasGlobals">The compas globals.</param>
        public ScheduledFunctions(CompasGlobals compasGlobals)
        {
            _scheduledFunctions = new List<ScheduledFunction>();
            // The default post interval is 2 seconds, used if nothing sets SecondsBetweenTwoPost
            // before Init.
            _secondBetweenTwoPost = 2;
            _compasGlobals = compasGlobals;
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        public void Init()
        {
            // The shift timestamps start 10 seconds in the future. Because CheckProcessDataRecords
            // needs a difference of at least 1 second, the first seconds shift happens about 11
            // seconds after Init.
            _compasGlobals.RecordsLastShiftSeconds = CompasStaticVars.CachedNow.AddSeconds(10);
            _compasGlobals.RecordsLastShiftMinutes = CompasStaticVars.CachedNow.AddSeconds(10);
            _compasGlobals.RecordsLastShiftHours = CompasStaticVars.CachedNow.AddSeconds(10);
            _compasGlobals.RecordsLastShiftDays = CompasStaticVars.CachedNow.AddSeconds(10);

            // A period of 0 makes the CAN refresh run on every ProcessScheduledTasks pass.
            RefreshCanDevices = new ScheduledFunction("Refresh CAN Devices", RefreshCANChannelDevices, 0, _compasGlobals);
            _scheduledFunctions.Add(RefreshCanDevices);

            RefreshLedAndStatus = new ScheduledFunction("Refresh Led And Status", _compasGlobals.ControllerHelper.SetLedAndStatus, 100, _compasGlobals);
            _scheduledFunctions.Add(RefreshLedAndStatus);

            if (CompasStaticVars.CompasMode == CompasMode.PcEmulator || CompasStaticVars.CompasMode == CompasMode.CfEmulator)
            {
                RefreshEmulation = new ScheduledFunction("Refresh Emulation", _compasGlobals.SiteEmulator.RefreshEmulationState, 5000, _compasGlobals);
                _scheduledFunctions.Add(RefreshEmulation);
                
            }

            RefreshSlowTasks = new ScheduledFunction("Refresh Slow Tasks", CheckProcessSlowTasks, 1000, _compasGlobals) {LogExecutionTimeOnScreen = true};
            _scheduledFunctions.Add(RefreshSlowTasks);

            ManageCanDevices = new ScheduledFunction("Manage Can Devices", ManageCANDevices, 1500, _compasGlobals);
            _scheduledFunctions.Add(ManageCanDevices);

            ManageDataRecords = new ScheduledFunction("Manage Data Records", CheckProcessDataRecords, 250, _compasGlobals);
            _scheduledFunctions.Add(ManageDataRecords);

            // The period is read from _secondBetweenTwoPost at this point; for example, 2 gives
            // 2000 ms. Later changes go through SecondsBetweenTwoPost.
            PostEvents = new ScheduledFunction("Post Events", _compasGlobals.XmlEventPoster.PrepareNextPostIfNecessary, (int)_secondBetweenTwoPost * 1000, _compasGlobals);
            _scheduledFunctions.Add(PostEvents);

            // License-gated tasks are registered only when the option is present, and their fields
            // remain null otherwise.
            if (_compasGlobals.MyLicense.HasOption(LicInfo.Ultimate))
            {
                LuaLoopSurvey = new ScheduledFunction("Lua Scrips & launcher", _compasGlobals.CompasScripting.CheckLoops, 10000, _compasGlobals);
                _scheduledFunctions.Add(LuaLoopSurvey);
            }

            if (_compasGlobals.MyLicense.HasOption(LicInfo.TestHp))
            {
                TestHp = new ScheduledFunction("Test HP", _compasGlobals.ControllerHelper.VoidRunEcho, 100, _compasGlobals) { LogExecutionTimeOnScreen = true };
                _scheduledFunctions.Add(TestHp);
            }

        }



        /// <summary>
        /// Gets or sets the seconds between two post.
        /// </summary>
        /// <value>
        /// The seconds between two post.
        /// </value>
        public uint SecondsBetweenTwoPost
        {
            get
            {
                // Before Init, PostEvents is null and the stored value is returned.
                if (PostEvents == null)
                {
                    return _secondBetweenTwoPost;
                }
                // After Init, the value is derived from the live period with integer division, so
                // 2500 ms reads back as 2.
                return (uint)(PostEvents.PeriodMs / 1000);
            }
            set
            {
                // Stores the value and, once PostEvents exists, changes its period immediately;
                // for example, 5 becomes 5000 ms.
                _secondBetweenTwoPost = value;
                if (PostEvents != null)
                {
                    PostEvents.PeriodMs = ((int)_secondBetweenTwoPost) * 1000;
                }
            }
        }

        /// <summary>
        /// Appends to string builder.
        /// </summary>
        public void AppendToStringBuilder(StringBuilder strB)
        {
            foreach (var fct in _scheduledFunctions)
            {
                // Writes one line per task, separated by CRLF, in registration order.
                strB.Append(fct.AppendTextInfo() + "\r\n");
            }
        }

        /// <summary>
        /// Processes the scheduled tasks.
        /// </summary>
        public void  ProcessScheduledTasks()
        {

            foreach (var fct in _scheduledFunctions)
            {
                // Each task has its own try/catch, so an exception is logged and the remaining
                // tasks in the same pass still run. The failing task's counter and runtime are not
                // recorded.
                try
                {
                    fct.ExecuteIfNecessary();
                }
                catch (Exception exc)
                {
                    _compasGlobals.Debug.DebugStringsExceptions.AddException(exc);
                }

            }
        }

        /// <summary>
        /// This function is executed at emulation startup in order to refresh internal variables
        /// </summary>
        public void ExecutionRequiredFunctionsForEmulationStartup()
        {
        	// Requires Init to have run, since these fields are assigned there. Execute bypasses
        	// the schedule, so no counters or timings change. The emulator refresh is called
        	// directly rather than through RefreshEmulation.
        	RefreshCanDevices.Execute();
        	RefreshSlowTasks.Execute();
        	ManageCanDevices.Execute();
        	_compasGlobals.SiteEmulator.RefreshEmulationState();
        }
        
        /// <summary>
        /// Refreshes the can channel devices.
        /// </summary>
        private void RefreshCANChannelDevices()
        {
            _compasGlobals.CANChannel.AskNecessaryRefreshs();       
        }
 
        /// <summary>
        /// Checks the process slow tasks.
        /// </summary>
        public void CheckProcessSlowTasks()
        {
            // Counts every run so the OneWire check below happens only on every tenth call, which
            // is about every 10 seconds at the 1000 ms period.
            _slowCounter++;
            if (_compasGlobals.Site.InitTablesDone)
            {
                // Inventories start only after the site tables are initialised. A full inventory
                // request takes precedence and also clears any pending LSS request.
                if (_compasGlobals.MustStartNewInventory)
                {
                    _compasGlobals.MustStartNewInventory = false;
                    _compasGlobals.MustStartLssInventory = false;
                    _compasGlobals.CANChannel.StartNewInventory();
                }
                else if (_compasGlobals.MustStartLssInventory)
                {
                    _compasGlobals.MustStartLssInventory = false;
                    _compasGlobals.CANChannel.StartLssInventory();
                }
            }
            CheckForNewDiscoveredDevices();
            _compasGlobals.Devices.ManageUnlinkNodes(true);
            if(CompasStaticVars.CompasMode == CompasMode.PcEmulator || CompasStaticVars.CompasMode == CompasMode.CfEmulator)
            {
                 _compasGlobals.SiteEmulator.RefreshEmulation();
            }
            _compasGlobals.Site.StartRecursiveRefreshslow();
       
            // The flag is cleared after the trap is sent, so one trap goes out per time the flag
            // is set.
            if (_compasGlobals.Snmp.AuthenticationFailure)
            {
                _compasGlobals.Snmp.SendTrapAuthenticationfailure();
                _compasGlobals.Snmp.AuthenticationFailure = false;
            }        

            //Creation required for OneWire : try until we find one wire controller hardware id and then create the controller...
            if (0 == _slowCounter % 10)
            {
                // The controller is created only once. While ControllerHardwareComId is 0,
                // creation is retried on later tenth calls.
                if (null == _compasGlobals.Devices.OneWireController)
                {
                    Int32 oneWireControllerHardwareId = OneWireController.ControllerHardwareComId;
                    if (0 != oneWireControllerHardwareId)
                    {
                        _compasGlobals.Devices.OneWireController = new OneWireController(oneWireControllerHardwareId, _compasGlobals);
                        _compasGlobals.Devices.Manage(_compasGlobals.Devices.OneWireController);
                    }
                }
            }
            
         }

        /// <summary>
        /// Checks the process data records.
        /// </summary>
        public void CheckProcessDataRecords()
        {
             // The levels cascade: minutes are checked only when a seconds shift happened, hours
             // only after a minute shift, and days only after an hour shift.
             if ((CompasStaticVars.CachedNow - _compasGlobals.RecordsLastShiftSeconds).TotalSeconds >= 1)
            {
                _compasGlobals.RecordsLastShiftSeconds = CompasStaticVars.CachedNow;
                foreach (var record in _compasGlobals.ElementDataRecords)
                {
                    record.ShiftSeconds(_compasGlobals.RecordsLastShiftSeconds);
                }
                // This compares the minute component rather than the elapsed time. For example, a
                // last shift at 10:04:59 and a current time of 10:05:00 differ in Minute, so the
                // minute shift runs.
                if (CompasStaticVars.CachedNow.Minute != _compasGlobals.RecordsLastShiftMinutes.Minute)
                {
                    _compasGlobals.RecordsLastShiftMinutes = CompasStaticVars.CachedNow;
                    foreach (var record in _compasGlobals.ElementDataRecords)
                    {
                        record.ShiftMinutes(_compasGlobals.RecordsLastShiftMinutes);
                    }
                    if (CompasStaticVars.CachedNow.Hour != _compasGlobals.RecordsLastShiftHours.Hour)
                    {
                        _compasGlobals.RecordsLastShiftHours = CompasStaticVars.CachedNow;
                        foreach (var record in _compasGlobals.ElementDataRecords)
                        {
                            record.ShiftHours(_compasGlobals.RecordsLastShiftHours);
                        }

                        // The counter advances on each hour shift. Archiving is requested once it
                        // reaches AutoArchivePeriodInHour, and a period of 0 or less turns
                        // archiving off.
                        _compasGlobals.AutoArchivePeriodInHourCounter++;
                        if ((_compasGlobals.AutoArchivePeriodInHour > 0) && (_compasGlobals.AutoArchivePeriodInHourCounter >= _compasGlobals.AutoArchivePeriodInHour))
                        {
                            _compasGlobals.XMLGenerator.ArchiveRecords();
                        }

                        if (CompasStaticVars.CachedNow.Day != _compasGlobals.RecordsLastShiftDays.Day)
                        {
                            _compasGlobals.RecordsLastShiftDays = CompasStaticVars.CachedNow;
                            foreach (var record in _compasGlobals.ElementDataRecords)
                            {
                                record.ShiftDays(_compasGlobals.RecordsLastShiftDays);
                            }

                        // Automatic save records file every day
                            if (CompasStaticVars.CompasMode != CompasMode.PcEmulator)
                            {
                                try
                                {
                                    _compasGlobals.XMLGenerator.SaveRecords("", true);
                                }
                                catch (Exception exc)
                                {
                                    _compasGlobals.Debug.DebugStringsExceptions.AddException(exc);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Manages the CAN devices.
        /// </summary>
        public void ManageCANDevices()
        {
            _compasGlobals.CANChannel.ManageDevices();
        }

        public void CheckForNewDiscoveredDevices()
        {
            _compasGlobals.CANChannel.CheckForNewDiscoveredDevices();

        }
    }
}
