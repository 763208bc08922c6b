using System;
using System.Collections.Generic;
using System.Threading;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Features.Threads
{
	/// <summary>
	/// When many controllers are emulated in one process (MassEmulationMode), the features' threads
	/// share one pooled thread instead of a thread each: every added thread's Method runs there on
	/// its own period, until the thread is stopped.
	/// </summary>
	public static class CompasThreadsForMassEmulation
	{
		public static bool MassEmulationMode;

		private static readonly List<CompasThread> PooledThreads = new List<CompasThread>();
		private static readonly Dictionary<CompasThread, int> LastRunTicks = new Dictionary<CompasThread, int>();
		private static Thread _pool;

		public static void Add(CompasThread compasThread)
		{
			lock (PooledThreads)
			{
				PooledThreads.Add(compasThread);
				LastRunTicks[compasThread] = TimeMgr.CachedTickCount - Math.Max(compasThread.PeriodMs, 0);
				if (_pool == null)
				{
					_pool = CompasThreads.CreateThread(RunPooledThreads, "Mass Emulation Pool");
					_pool.IsBackground = true;
					_pool.Start();
				}
			}
		}

		private static void RunPooledThreads()
		{
			while (true)
			{
				TimeMgr.RefreshCachedEnvironment();
				var due = new List<CompasThread>();
				lock (PooledThreads)
				{
					PooledThreads.RemoveAll(th => th.MustBeStopped);
					foreach (CompasThread th in PooledThreads)
					{
						if (TimeMgr.CachedTimeIsUp(LastRunTicks[th], th.PeriodMs))
						{
							LastRunTicks[th] = TimeMgr.CachedTickCount;
							due.Add(th);
						}
					}
				}
				foreach (CompasThread th in due)
				{
					try
					{
						th.Method();
					}
					catch (Exception)
					{
						// The pooled thread goes on with the others; each feature logs its own
						// faults.
					}
				}
				Thread.Sleep(10);
			}
		}
	}
}
