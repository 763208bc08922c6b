/*
 * Runs one delegate on a fixed millisecond period and keeps timing statistics for it. The owner
 * calls ExecuteIfNecessary repeatedly; each call checks the cached tick count, runs the delegate
 * only when the period has elapsed, and stores how long the call took. Statistics and
 * AppendTextInfo read the same runtime list, which is guarded by a lock.
 */
using System.Collections.Generic;

namespace ZalmeMex.Monitoring
{
    public class ScheduledFunction
    {
        public int PeriodMs;
        private readonly CompasGlobals _compasGlobals;
        private readonly TheFunction _theFunction;
        private int _lastTickExecution;
        private int _lastExecutionTime;
        public int ExecutionCounter;

        public delegate void TheFunction();

        public bool LogExecutionTimeOnScreen;
        public string Name = "";
        /// <summary>
        /// Holds the most recent execution durations in ticks, oldest first, capped at 100 entries.
        /// </summary>
        readonly List<int> _methodRuntimes;

        public ScheduledFunction(string name, TheFunction theFunction, int periodMs, CompasGlobals compasGlobals)
        {
            _methodRuntimes = new List<int>();
            PeriodMs = periodMs;
            _theFunction = theFunction;
            _compasGlobals = compasGlobals;
            Name = name;
        }

        public void ExecuteIfNecessary()
        {
            // A period of 0 bypasses the time check, so the delegate runs on every call.
            if (PeriodMs == 0 || CompasStaticVars.CachedTimeIsUp(_lastTickExecution,PeriodMs))
            {
                // The start tick is stored before the delegate runs, so the next period counts
                // from the start, and an exception still restarts the period.
                _lastTickExecution = CompasStaticVars.CachedTickCount;
                _theFunction();
                ExecutionCounter++;

            	// Duration is the cached tick count after the call minus the start tick.
            	_lastExecutionTime = CompasStaticVars.CachedTickCount - _lastTickExecution;

                lock (_methodRuntimes)
                {
                    _methodRuntimes.Add(_lastExecutionTime);

                    // Keeps a rolling window: adding the 101st sample makes Count 101, so the
                    // oldest entry is dropped.
                    if (_methodRuntimes.Count > 100)
                        _methodRuntimes.RemoveAt(0);
                }
                
            }
        }
        
        /// <summary>
        /// Runs the delegate unconditionally and records no counter, tick or runtime.
        /// </summary>
        public void Execute()
        {
            _theFunction();
        }

        public string AppendTextInfo()
        {
            CompasThreadStatistics stats = Statistics;

            return string.Format("{0}: {1}({2}-{3})  Count:{4}  lastTick:{5} period:{6}", Name,stats.Average,stats.Min,stats.Max, ExecutionCounter, _lastTickExecution,  PeriodMs);
        }

        public CompasThreadStatistics Statistics
        {
            get
            {
                var result = new CompasThreadStatistics();

                // With no samples, a freshly constructed statistics object is returned.
                if (_methodRuntimes.Count == 0) return result;

                result.Min = int.MaxValue;
                result.Max = 0;
                result.Average = 0;

                int totalDuration = 0;
                lock (_methodRuntimes)
                {
                    foreach (int duration in _methodRuntimes)
                    {
                        if (duration > result.Max)
                            result.Max = duration;
                        if (duration < result.Min)
                            result.Min = duration;
                        totalDuration += duration;
                    }

                    // Integer division truncates, so samples 3, 5 and 8 give Min 3, Max 8, total
                    // 16 and Average 5.
                    result.Average = totalDuration/_methodRuntimes.Count;
                }

                return result;
            }
        }
    }
}
