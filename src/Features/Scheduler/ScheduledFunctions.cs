/*
 * Runs registered functions from one periodic thread. On each tick, every registered function
 * decides whether it is due; an exception it throws is logged and the loop moves on to the next
 * one. The default scheduler also refreshes the cached time before and after the tick. Subclasses
 * such as PmsMgr get their own thread with a chosen name, period and priority.
 */
using System;
using System.Text;
using System.Threading;
using ZalmeMex.Collections;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;

// ReSharper disable once CheckNamespace
namespace ZalmeMex.Features.Scheduler
{
    public class ScheduledFunctions : CompasFeatureWithThread
    {
        readonly CachedCollection<ScheduledFunction> _scheduledFunctions;
        /// <summary>
        /// True only for the default scheduler built by the first constructor. Named schedulers
        /// leave it false, so within this class only the default scheduler refreshes TimeMgr's
        /// cached time.
        /// </summary>
        private bool _manageTimeUpdate;
        public override string FeatureDescription()
        {
            return "Generic scheduler allowing functions to run periodically. Function execution is monitored to detects exceptions or slow execution";
        }
        public ScheduledFunctions(CompasGlobals compasGlobals)
            : base(compasGlobals, "Function Scheduler", null, 20, ThreadPriority.Highest)
        {
            _scheduledFunctions = new CachedCollection<ScheduledFunction>();

            _manageTimeUpdate = true;

            CompasGlobals.SchedulerList.Add(this);
        }
        public ScheduledFunctions(CompasGlobals compasGlobals, string name, int period, ThreadPriority priority)
            : base(compasGlobals, name, null, period, priority)
        {
            _scheduledFunctions = new CachedCollection<ScheduledFunction>();

            CompasGlobals.SchedulerList.Add(this);
        }

        #region ICompasFeature Members

        protected override void InitFeature()
        {
            // On the PC platform the thread period is lowered to 1, so due functions are checked
            // much more often.
            if (PlatformMgr.CompasMode == CompasMode.Pc)
            {
                CompasThread.ChangePeriodMs(1);
            }
        }
        #endregion




        public ScheduledFunction RegisterScheduledFunction(string name, ScheduledFunction.TheFunction function, int periodMs)
        {
            // The period is handed to ScheduledFunction, whose ExecuteIfNecessary decides when to
            // run. The returned object is the handle that UnRegisterScheduledFunction needs.
            ScheduledFunction new_sf = new ScheduledFunction(name, function, periodMs, CompasGlobals);
            _scheduledFunctions.Add(new_sf);
            return new_sf;
        }

        public void UnRegisterScheduledFunction(ScheduledFunction sf)
        {
            _scheduledFunctions.Remove(sf);
        }

        public void AppendToStringBuilder(StringBuilder strB)
        {
            ScheduledFunction.AppendTextInfoColumns(strB);
            if (_scheduledFunctions != null)
            {
                ScheduledFunction[] all = _scheduledFunctions.CachedArray;
                foreach (var sf in all)
                {
                    sf.AppendTextInfo(strB);
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        private void ProcessScheduledTasks()
        {
            if (_manageTimeUpdate)
            {
                TimeMgr.RefreshCachedEnvironment();
            }
            // CachedArray is read once per tick and each call is wrapped in its own try, so one
            // failing function does not stop the others from running.
            ScheduledFunction[] all = _scheduledFunctions.CachedArray;
            foreach (var sf in all)
            {
                try
                {
                    sf.ExecuteIfNecessary();
                }
                catch (Exception ex)
                {
                    CompasGlobals.LogMgr.LogStringsExceptions.Exception(ex);
                }
            }
            if (_manageTimeUpdate)
            {
                TimeMgr.RefreshCachedEnvironment();
            }
        }

        public override void ThreadFunction()
        {
            ProcessScheduledTasks();
        }
    }
}
