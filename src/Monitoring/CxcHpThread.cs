using System.Collections.Generic;
using System.Threading;

namespace ZalmeMex.Monitoring
{
    /// <summary>
    /// One thread of CxcHpThreads: a CompasThread that puts itself in the list of CxcHpThreads,
    /// so StopAllThreads and the thread report reach it. Period -1 runs the method once, any other
    /// period calls it in a loop with that sleep between calls.
    /// </summary>
    public class CxcHpThread : CompasThread
    {
        public CxcHpThread(List<CxcHpThread> listOfThreads, string name, ThreadStart method, int periodMs, ThreadPriority threadPriority)
            : base(null, name, method, periodMs, threadPriority, new CircularDebug(name, 100))
        {
            if (listOfThreads != null)
            {
                listOfThreads.Add(this);
            }
        }
    }
}
