/*
 * Runs feature work on dedicated threads and reports on it. A CompasThread wraps one method: with
 * a period of -1 it runs once, otherwise it loops, timing each run, waiting the period (or until
 * woken) and stopping cooperatively when asked. CompasThreads registers these wrappers, creates
 * every thread through helpers that count starts per name, offers helpers that run a function on a
 * separate thread and optionally wait for it, and builds a text report of threads, schedulers,
 * sockets, time and start counters served as the virtual file threads.txt.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Log;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.OsPlatform.WinCE;
using ZalmeMex.Monitoring;
using SetValueCode = ZalmeMex.Elements.SomeEnum.SetValueCode;
using ControlFunction = ZalmeMex.Elements.ElementControl.ControlFunction;

namespace ZalmeMex.Features.Threads
{
    /// <summary>
    /// Wrapper around one method and the thread that runs it, with run-time statistics; no thread
    /// exists until StartThread.
    /// </summary>
    public sealed class CompasThread : IDisposable
    {

        // Thread Part
        private Thread _thread;

        /// <summary>
        /// Read at the top of each loop pass and before sleeping, so stopping takes effect only
        /// after the current run ends; a pending wait is cut short only by StopWaiting.
        /// </summary>
        private bool _mustBeStopped;

        /// <summary>
        /// -1 means run once with no statistics, 0 means run again immediately, a positive value is
        /// the wait in milliseconds between runs.
        /// </summary>
        private int _periodMs;

        // Public Getter

        private readonly string _threadName;

        public string ThreadName
        {
            get { return _threadName; }
        }

        public readonly ThreadStart Method;

        public int PeriodMs
        {
            get { return _periodMs; }
        }

        /// <summary>
        /// The loop reads the field on each pass, so the new value applies from the next wait;
        /// setting -1 while looping ends the loop after the current run.
        /// </summary>
        public void ChangePeriodMs(int val)
        {
            _periodMs = val;
        }

        // Stats Part

        private readonly List<uint> _methodRuntimes = new List<uint>();

        private readonly ThreadPriority _threadPriority;

        /// <summary>
        /// Receives exceptions thrown by Method and the optional sleep notices.
        /// </summary>
        private readonly CircularLog _debugger;

        /// <summary>
        /// When true, each wait between runs is logged, which adds one log line per cycle.
        /// </summary>
        public bool LogOnSleep = false;

        public ThreadPriority Priority
        {
            get { return _threadPriority; }
        }

        private uint _allTimeMax;
        /// <summary>
        /// Duration in milliseconds of the most recent run, shown in the Runtime column.
        /// </summary>
        private uint _lastRunTime;
        /// <summary>
        /// Tick count at which the latest run started, shown as LastTickRun.
        /// </summary>
        private int _lastTickExecution;

        /// <summary>
        /// Number of completed loop runs; stays 0 in run-once mode.
        /// </summary>
        private int Counter { get; set; }

        public CompasThread(string name, ThreadStart method, int periodMs, ThreadPriority threadPriority, CircularLog debugger)
        {
            Method = method;
            _periodMs = periodMs;
            _threadPriority = threadPriority;
            _threadName = name;
            _debugger = debugger;
        }

        /// <summary>
        /// Largest run time seen since construction; shown as MaxAll, while Max100 only covers the
        /// recent window.
        /// </summary>
        private uint _globalMax;

        /// <summary>
        /// Computed over the recent run times kept by Loop (at most 100). An empty window returns
        /// the statistics object as constructed. Example: runs of 10, 20 and 30 ms give Min 10, Max
        /// 30, Average 20.
        /// </summary>
        private CompasThreadStatistics Statistics
        {
            get
            {
                CompasThreadStatistics st = new CompasThreadStatistics();

                lock (_methodRuntimes)
                {
                    if (_methodRuntimes.Count == 0)
                        return st;
                }

                st.Min = int.MaxValue;
                st.Max = 0;
                st.Average = 0;

                uint sum = 0;

                lock (_methodRuntimes)
                {
                    foreach (uint t in _methodRuntimes)
                    {
                        if (t > st.Max)
                            st.Max = (int)t;
                        if (t < st.Min)
                            st.Min = (int)t;
                        sum += t;
                    }
                    // Integer division truncates: 10, 20 and 31 ms sum to 61, giving an average of
                    // 20.
                    st.Average = (int)(sum / _methodRuntimes.Count);
                }
                return st;
            }
        }

        /// <summary>
        /// Header widths match the padding used in AppendTextInfo so rows line up under it.
        /// </summary>
        public static void AppendTextInfoColumns(StringBuilder strB)
        {
            strB.Append("Name".PadRight(35) +
                        "Priority".PadRight(14) +
                        "PeriodMs".PadRight(10) +
                        "ExecutionCounter".PadRight(20) +
                        "Runtime".PadRight(8) +
                        "Av".PadRight(8) +
                        "Min".PadRight(8) +
                        "Max100".PadRight(8) +
                        "MaxAll".PadRight(8) +
                        "LastTickRun".PadRight(15) +
                        "IsRunning".PadRight(10) +
                        "\r\n");
        }

        /// <summary>
        /// Writes nothing for a wrapper that was never started or whose thread was cleared by
        /// ForceStop.
        /// </summary>
        public void AppendTextInfo(StringBuilder strB)
        {
            if (_thread == null)
                return;

            CompasThreadStatistics stats = Statistics;
            string prio = _threadPriority.ToString();
            strB.Append((ThreadName).PadRight(35) +
                        (prio).PadRight(14) +
                        (PeriodMs.ToString()).PadRight(10) +
                        (Counter.ToString()).PadRight(20) +
                        (_lastRunTime.ToString()).PadRight(8) +
                        (stats.Average.ToString()).PadRight(8) +
                        (stats.Min.ToString()).PadRight(8) +
                        (stats.Max.ToString()).PadRight(8) +
                        (_globalMax.ToString()).PadRight(8) +
                        (_lastTickExecution).ToString().PadRight(15) +
                        (IsRunning.ToString()).PadRight(10) +
                        "\r\n");
        }

        // Loop  Part

        private readonly AutoResetEvent _waitHandle = new AutoResetEvent(false);

        /// <summary>
        /// The event is auto-reset: if it is set while the loop is not waiting, the next wait
        /// returns at once, only once.
        /// </summary>
        public void StopWaiting()
        {
            _waitHandle.Set();
        }

        public bool IsRunning { get; private set; }

        /// <summary>
        /// Each pass runs Method, records its duration and waits; it stops when a stop is requested
        /// or the period becomes -1.
        /// </summary>
        private void Loop()
        {
            while (!_mustBeStopped && _periodMs != -1)
            {
                // Start
                _lastTickExecution = TimeMgr.CachedTickCount;
                // IsRunning is true only while Method executes, which lets the report show whether
                // the thread is busy or sleeping.
                IsRunning = true;

                // Execute
                try
                {
                    // Exceptions are logged and swallowed so one failing run does not end the
                    // loop.
                    Method();
                }
                catch (Exception  ex)
                {
                    _debugger.Exception(ex);
                }

                // Stop
                IsRunning = false;

                // Stats

                Counter++;
                // The same lock guards the list in Statistics, so a report never reads it while a
                // run time is being added or removed.
                lock (_methodRuntimes)
                {
                    _lastRunTime = TimeMgr.TimeMsSinceTick(_lastTickExecution);
                    _methodRuntimes.Add(_lastRunTime);
                    if (_lastRunTime > _allTimeMax)
                    {
                        _allTimeMax = _lastRunTime;
                    }
                    if (_lastRunTime > _globalMax)
                    {
                        _globalMax = _lastRunTime;
                    }
                    // Dropping the oldest entry keeps a sliding window of the last 100 runs: the
                    // 101st run removes the first.
                    if (_methodRuntimes.Count > 100)
                    {
                        _methodRuntimes.RemoveAt(0);
                    }
                }

                // Sleeping ...
                if (_periodMs > 0 && !_mustBeStopped)
                {
                    if (LogOnSleep)
                    {
                        _debugger.Notice("Thread " + _threadName + " entered sleep");
                    }
                    // Returns after the period or as soon as StopWaiting sets the event, whichever
                    // comes first.
                    _waitHandle.WaitOne(_periodMs, false);
                }
            }
        }

        /// <summary>
        /// Run-once body: no timing, counter or IsRunning update, so the report shows zeros for
        /// such threads.
        /// </summary>
        private void NoLoop()
        {
            try
            {
                Method();
            }
            catch (Exception  ex)
            {
                _debugger.Exception(ex);
            }
        }

        /// <summary>
        /// Clears the stop flag so a stopped wrapper can be started again; each call creates a new
        /// thread and adds one to its name's start counter. A null Method starts nothing.
        /// </summary>
        public void StartThread()
        {
            if (Method == null)
                return;

            _mustBeStopped = false;

            _thread = (_periodMs == -1) ? CompasThreads.CreateThread(NoLoop, _threadPriority, _threadName) : // attention no methodstats such fast methods
                                          CompasThreads.CreateThread(Loop, _threadPriority, _threadName);

            _thread.Start();
        }

        /// <summary>
        /// Cooperative only: the thread finishes its current run and exits at the next check.
        /// </summary>
        public void StopThread()
        {
            _mustBeStopped = true;
        }

        public bool MustBeStopped
        {
            get { return _mustBeStopped; }
        }

        /// <summary>
        /// Aborts the thread without waiting for the current run; failures from Abort are logged
        /// rather than thrown to the caller.
        /// </summary>
        public void ForceStop()
        {
            try
            {
                if (_thread != null)
                    _thread.Abort();

                _thread = null;
            }
            catch (Exception ex)
            {
                _debugger.Exception(ex);
            }
        }

        /// <summary>
        /// Blocks the caller for one second between aborting and starting again; a start failure is
        /// logged, not thrown.
        /// </summary>
        public void ForceRestart()
        {
            ForceStop();
            Thread.Sleep(1000);

            try
            {
                StartThread();
            }
            catch (Exception ex)
            {
                GC.KeepAlive(ex);
                _debugger.Exception(ex);
            }

        }

        /// <summary>
        /// Releases only the wait handle; it neither stops nor aborts the thread.
        /// </summary>
        public void Dispose()
        {
            if (_waitHandle != null)
            {
                _waitHandle.Close();
            }
        }
    }

    /// <summary>
    /// Feature that owns the registered thread wrappers, creates threads for the rest of the
    /// program and publishes the threads.txt report.
    /// </summary>
    public class CompasThreads : CompasFeature, IGenerateContent
    {

        /// <summary>
        /// Static and process-wide: counts how many times each name was passed to a creation
        /// helper; entries are never removed here.
        /// </summary>
        private static readonly Dictionary<string, int> ThreadStartCounters = new Dictionary<string, int>();

        /// <summary>
        /// Returns an unstarted thread; the caller must call Start.
        /// </summary>
        public static Thread CreateThread(ThreadStart start, string name)
        {
            AddStartInfo(name);
            return new Thread(start) { Name = name };
        }

        public static Thread CreateThread(ThreadStart start, ThreadPriority priority, string name)
        {
            AddStartInfo(name);
            return new Thread(start) { Priority = priority, Name = name };
        }

        /// <summary>
        /// Prefixing with "ThreadPool - " keeps pool work separate from dedicated threads with the
        /// same name in the counters.
        /// </summary>
        public static void ThreadPoolQueueUserWorkItem(WaitCallback callback, string name)
        {
            string fullName = "ThreadPool - " + name;
            AddStartInfo(fullName);
            ThreadPool.QueueUserWorkItem(callback);
        }

        public static bool ThreadPoolQueueUserWorkItem(WaitCallback callback, object state, string name)
        {
            string fullName = "ThreadPool - " + name;
            AddStartInfo(fullName);
            return ThreadPool.QueueUserWorkItem(callback, state);
        }

        /// <summary>
        /// Adds one per call, e.g. two threads created as "X" leave the entry "X" at 2.
        /// </summary>
        private static void AddStartInfo(string name)
        {
            if (String.IsNullOrEmpty(name))
            {
                GC.KeepAlive(name);
            }

            lock (ThreadStartCounters)
            {
                if (ThreadStartCounters.ContainsKey(name))
                {
                    ThreadStartCounters[name] = ThreadStartCounters[name] + 1;
                }
                else
                {
                    ThreadStartCounters.Add(name, 1);
                }
            }
        }

        public delegate void FunctionToRun();

        #region Feature Base Class

        public override string FeatureDescription()
        {
            return "Manage all the application threads, with statistics";
        }

        #endregion

        private readonly List<CompasThread> _listOfThreads;
        /// <summary>
        /// Count of helper calls currently in progress, shown as Extra Threads in the report.
        /// </summary>
        private int _numberOfUnmanagedThread;

        public CompasThreads(CompasGlobals compasGlobals)
            : base(compasGlobals, "Thread Manager", null)
        {
            _listOfThreads = new List<CompasThread>();
            InitLogger("Thread Mgr", 100);
        }

        /// <summary>
        /// Only creates and records the wrapper; the caller must call StartThread. Exceptions from
        /// the method go to the exceptions logger.
        /// </summary>
        public CompasThread RegisterThread(string name, ThreadStart method, int periodMs, ThreadPriority threadPriority)
        {
            CompasThread th = new CompasThread(name, method, periodMs, threadPriority, CompasGlobals.LogMgr.LogStringsExceptions);

            lock (_listOfThreads)
            {
                _listOfThreads.Add(th);
            }

            return th;
        }

        #region IGenerateContent Member

        /// <summary>
        /// Registers ThreadsToStrBuilder as the generator of threads.txt, so the report is rebuilt
        /// on each request.
        /// </summary>
        public void RegisterContent()
        {
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("threads.txt", ThreadsToStrBuilder);
        }

        private void ThreadsToStrBuilder(ref StringBuilder strB , RequestInfo info)
        {
            strB.Append(GetTextThreads());
        }

        #endregion

        /// <summary>
        /// Copies the list under the lock and formats outside it, so registration is not blocked
        /// while the report is written.
        /// </summary>
        private void AppendToStringBuilder(StringBuilder strB)
        {
            CompasThread.AppendTextInfoColumns(strB);
            CompasThread[] arr;
            lock (_listOfThreads)
            {
                arr = _listOfThreads.ToArray();
            }
            foreach (CompasThread th in arr)
            {
                th.AppendTextInfo(strB);
            }
        }

        /// <summary>
        /// Returns right after starting the thread, so the counter is back to its previous value as
        /// soon as this method ends. A failing function is logged only as a failure notice, without
        /// the exception.
        /// </summary>
        public void RunInNormalPriorityThreadNonBlocking(FunctionToRun function, string functionName)
        {
            try
            {
                _numberOfUnmanagedThread++;
                ThreadStart ts = delegate()
                {
                    try
                    {
                        Logger.Notice("Start Normal Priority: " + functionName);
                        function();
                        Logger.Notice("Completion Success: " + functionName);
                    } 
                    catch
                    {
                        Logger.Notice("Completion Failure: " + functionName);
                    }    
                };

                Thread th = CreateThread(ts, "NonBlockingStart:" + functionName);
                th.Start();

            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
            _numberOfUnmanagedThread--;
        }

        /// <summary>
        /// Runs the request handler on a new lowest-priority thread, but Join blocks the caller
        /// until it ends, so the call is synchronous.
        /// </summary>
        public void RunInLowestPriorityThread(ContentMgr.ProcessRequestDelegate del, HttpReq httpReq)
        {
            _numberOfUnmanagedThread++;
            try
            {
                if (Logger.IsFullDebug)
                {
                    Logger.Debug("Starting low priority thread for httpReq: " + httpReq.FileName);
                }

                ThreadStart ts = delegate()
                {
                    try
                    {
                        Logger.Notice("Start Lowest Priority: " + httpReq.FileName);
                        del(httpReq);
                        Logger.Notice("Completion Success: " + httpReq.FileName);
                    }
                    catch
                    {
                        Logger.Notice("Completion Failure: " + httpReq.FileName);
                    }
                };

                Thread th = CreateThread(ts, ThreadPriority.Lowest, "RunInLowestPriority:" + httpReq.FileName);
                th.Start();
                th.Join();

            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
            _numberOfUnmanagedThread--;
        }

        /// <summary>
        /// Returns CommandError when the function throws, since ret keeps its initial value; the
        /// result and the finished flag are shared with the worker through the delegate's captured
        /// variables.
        /// </summary>
        public SetValueCode RunInLowestPriorityThreadAndWaitCompletion(ControlFunction function, string value, string logName)
        {
            _numberOfUnmanagedThread++;
            SetValueCode ret = SetValueCode.CommandError;
            bool finished = false;
            try
            {
                Logger.Notice("Starting low priority thread for " + logName);

                ThreadStart ts = delegate()
                {
                    try
                    {
                        ret = function(value);
                        Logger.Notice("Completion Success:" + logName);
                    }
                    catch
                    {
                        Logger.Notice("Completion Failure:" + logName);
                    }
                    // Set after the try/catch, so the waiting caller is released whether the
                    // function succeeded or failed.
                    finished = true;
                };

                Thread th = CreateThread(ts, ThreadPriority.Lowest, "RunInLowestPriorityThreadAndWait:" + logName);
                th.Start();

                // Polls every 50 ms, so the caller may wait up to one extra interval after
                // completion.
                while (!finished)
                {
                    Thread.Sleep(50);
                }
                th = null;

            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
            }
            Logger.Notice("Completion End:" + logName);
            _numberOfUnmanagedThread--;
            return ret;
        }

        /// <summary>
        /// Sections in order: registered threads, each scheduler's functions, pool line, extra
        /// thread count, socket debug info, time values, memory (Compact Framework only) and start
        /// counters per name.
        /// </summary>
        public StringBuilder GetTextThreads()
        {
            int availableWorkerThreads = 0;
            int availableAsyncIoThreads = 0;

            try
            {
                // Can fail where the platform lacks it; the catch keeps the report going.
                ThreadPool.GetMaxThreads(out availableWorkerThreads, out availableAsyncIoThreads);
            }
            catch
            {
                // Not supported on flash
            }

            // Worker = Availble Worker Thread
            // Io Thread = available async io
            int worker = 0;
            int ioThread = 0;

            StringBuilder strB = new StringBuilder();

            strB.Append("### Threads ###\r\n");
            CompasGlobals.Threads.AppendToStringBuilder(strB);
            strB.Append("\r\n\r\n");

            foreach (ScheduledFunctions sch in CompasGlobals.SchedulerList)
            {
                strB.Append("### Functions Managed by " + sch.FeatureName + " ###\r\n");
                sch.AppendToStringBuilder(strB);
                strB.Append("\r\n\r\n");
            }

            strB.Append("ThreadPool: Available Worker: " + worker + " Available Async I/O: " + ioThread + "\r\n");
            strB.Append("\r\n");

            strB.Append("Extra Threads: " + _numberOfUnmanagedThread + "\r\n");
            strB.Append("\r\n");

            CompasGlobals.WebServer.CompasSockets.AppendDebugInfo(strB);

            strB.Append("\r\n\r\n");

            strB.Append("Time Mgr:\r\n");
            strB.Append("Datetime Utc:" + TimeMgr.DateTimeProvider.UtcNow + " Cached:" + TimeMgr.CachedNow + "\r\n");
            strB.Append("Datetime Local:" + TimeMgr.DateTimeProvider.LocalNow + " Cached:" + TimeMgr.CachedNowLocal + "\r\n");
            strB.Append("Environment.TickCount:" + Environment.TickCount + " Cached:" + TimeMgr.CachedTickCount + "\r\n");

            // Memory status is only appended when running on the Compact Framework.
            if (PlatformMgr.IsRunningOnCf)
            {
                strB.Append("\r\n\r\n");
                strB.Append("Memory Usage:\r\n");

                MemoryStatus.AppendMemoryStatus(strB);
            }

            strB.Append("\r\n\r\n");
            strB.Append("## All Threads Started Counters ##\r\n");

            // Locked because creation helpers can add entries on other threads while the report
            // enumerates the dictionary.
            lock (ThreadStartCounters)
            {
                foreach (KeyValuePair<string, int> pair in ThreadStartCounters)
                {
                    strB.Append(pair.Key.PadRight(60)).Append(pair.Value).Append("\r\n");
                }
            }

            return strB;
        }
    }
}
