/*
 * Adds a periodic thread to a feature: subclasses override ThreadFunction, and the thread is
 * registered on first use of CompasThread. Registration uses the feature name, period and priority
 * given to the constructor. In mass emulation mode, features that do not ask for a dedicated
 * thread go to the shared mass-emulation runner instead of starting their own thread.
 */
using System.Threading;
using ZalmeMex.Features.Threads;
using ZalmeMex.Monitoring;
using CompasThread = ZalmeMex.Features.Threads.CompasThread;

namespace ZalmeMex.Features.Feature
{
	public class CompasFeatureWithThread:CompasFeature
	{
        #region constructor
		protected CompasFeatureWithThread(CompasGlobals compasGlobals, string featureName, CompasFeature[] dependencies, int functionPeriodMs, ThreadPriority threadPriority) :
			base(compasGlobals, featureName,dependencies)
		{
			FunctionPeriodMs = functionPeriodMs;
            _threadPriority = threadPriority;
		}
        #endregion constructor

        #region private attribute
        private CompasThread _compasThread;
        #endregion private attribute
        private readonly ThreadPriority _threadPriority;

		#region protected attribute
		protected bool NeedDedicatedThreadForMassEmulation;
        protected int FunctionPeriodMs;
        #endregion protected attribute

		#region public method
	    /// <summary>
	    /// Registration happens only once, so setting FunctionPeriodMs after the first access no
	    /// longer changes the registered period. Later changes go through the thread's
	    /// ChangePeriodMs.
	    /// </summary>
	    protected CompasThread CompasThread => _compasThread ?? (_compasThread =CompasGlobals.Threads.RegisterThread(FeatureName, ThreadFunction,FunctionPeriodMs,_threadPriority));


	    public virtual void ThreadFunction()
		{
			
		}

        public void StopThread()
        {
			CompasThread.StopThread();
        }


        public void RunThread()
		{
			CompasGlobals.LogMgr.Logger.NoticeAccurate("Starting Thread for " + FeatureName);
			
			if (CompasThreadsForMassEmulation.MassEmulationMode && !NeedDedicatedThreadForMassEmulation)
			{
				CompasThreadsForMassEmulation.Add(CompasThread);
			}
			else
			{
				CompasThread.StartThread();
			}
		}

		public void StopWaiting()
		{
			// StopWaiting is passed on only when this feature runs its own thread, matching the
			// choice made in RunThread.
			if (!CompasThreadsForMassEmulation.MassEmulationMode || NeedDedicatedThreadForMassEmulation)
			{
				CompasThread.StopWaiting();
			}
		}
		#endregion public method
	}
}
