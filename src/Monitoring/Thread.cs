/*
 * Runs a method on its own named thread at a chosen priority, either once when the period is -1,
 * or repeatedly with a sleep of the period in milliseconds between runs. Each looped run is
 * counted and its duration is stored in a window of the latest 100 samples, which AppendTextInfo
 * reports as average(min-max) together with the run count. The constructor adds the instance to
 * the caller's list, so an owner can stop or report on every registered thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
namespace ZalmeMex.Monitoring
{
    public class CompasThreadStatistics
    {
        public int Min;
        public int Max;
        public int Average;
    }

    public class CompasThread
    {
        private Thread _thread;
        private int Counter { get; set; }
        private bool _mustBeStopped;
        /// <summary>
        /// A value of -1 means Method runs directly on the thread without Loop; 0 means Loop
        /// repeats with no sleep.
        /// </summary>
        private readonly int _periodMs = 10000;
        private readonly string _threadName = "";
        public readonly ThreadStart Method;
        private readonly List<int> _methodRuntimes = new List<int>();
        private readonly ThreadPriority _threadPriority;
        private readonly CircularDebug _debugger;

        public CompasThread(List<CompasThread> listOfThreads, string name, ThreadStart method, int periodMs, ThreadPriority threadPriority, CircularDebug debugger)
        {
            Method = method;
            _periodMs = periodMs;
            _threadPriority = threadPriority;
            _threadName = name;
            _debugger = debugger;
            if (listOfThreads != null)
            {
                listOfThreads.Add(this);
            }
        }

        private CompasThreadStatistics Statistics
        {
            get
            {
                var stats = new CompasThreadStatistics();
                // An empty window returns all zeros, which avoids dividing by zero.
                if(_methodRuntimes.Count == 0)
                {
                    return stats;
                }

                stats.Min = int.MaxValue;
                stats.Max = 0;
                stats.Average = 0;
                int sum = 0;

                lock (_methodRuntimes)
                {
                    foreach (int runtime in _methodRuntimes)
                    {
                        if (runtime > stats.Max) stats.Max = runtime;
                        if (runtime < stats.Min) stats.Min = runtime;
                        sum += runtime;
                    }
                    // Integer division truncates the average; for example, samples 3, 4 and 4 give
                    // 11 / 3 = 3.
                    stats.Average = sum / _methodRuntimes.Count;
                }

                return stats;
            }
        }

        public string AppendTextInfo()
        {
            // A thread that has never been started reports an empty string.
            if (_thread == null) 
            { 
                return ""; 
            }

            CompasThreadStatistics s = Statistics;
            string priority = _threadPriority.ToString();
            return string.Format("{0}: {1} - {2}({3}-{4})  {5}", _thread.Name, priority, s.Average, s.Min, s.Max, Counter);
        }

        private void Loop()
        {
            while (!_mustBeStopped && _periodMs != -1)
            {
                int methodStartTick = CompasStaticVars.CachedTickCount;
                try
                {
                    // Exceptions are logged and the loop goes on, so one failing run does not end
                    // the thread.
                    Method();
                }
                catch (Exception e)
                {
                    _debugger.AddException(e);
                }

                Counter++;
                int methodStopTick = CompasStaticVars.CachedTickCount;
                lock (_methodRuntimes)
                {
                    _methodRuntimes.Add(methodStopTick - methodStartTick);
                    // Removing the oldest sample keeps the window at no more than 100 entries.
                    if (_methodRuntimes.Count > 100) _methodRuntimes.RemoveAt(0);
                }

                // The sleep comes after the run, so one cycle lasts the runtime plus the period;
                // for example, a 2 ms run with a period of 10 gives about 12 ms.
                if (_periodMs > 0)
                {
                    Thread.Sleep(_periodMs);
                }
            }
        }


        public void Start()
        {
            if (Method == null)
            {
                return;
            }

            _mustBeStopped = false;
            // With -1, the thread runs Method itself and _mustBeStopped is never read, so Stop
            // cannot end it unless Method checks MustBeStopped.
            _thread = (_periodMs == -1)? new Thread(Method) { Priority = _threadPriority, Name = _threadName } : new Thread(Loop) { Priority = _threadPriority, Name = _threadName };
            _thread.Start();
        }

        public void Stop()
        {
            // Loop only checks the flag before the next run, so a run or sleep already in progress
            // finishes first.
            _mustBeStopped = true;
        }

        public bool MustBeStopped
        {
            get { return _mustBeStopped; }
        }

        public void ForceStop()
        {
            try
            {
                if (_thread != null)
                {
                    _thread.Abort();
                }
                _thread = null;
            }
            catch (Exception)
            {
            }
        }

        public void ForceRestart()
        {
            ForceStop();
            _thread = null;
            // Start sets the flag back to false and creates a new thread, so this also restarts an
            // instance that was stopped.
            System.Threading.Thread.Sleep(1000);
            try
            {
                Start();
            }
            catch (Exception e)
            {
                GC.KeepAlive(e);
            }
        }
    }
}
