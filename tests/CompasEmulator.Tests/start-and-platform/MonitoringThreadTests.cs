using System.Collections.Generic;
using System.Threading;
using Xunit;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    public class MonitoringThreadTests
    {
        [Fact]
        public void AThreadOfTheMonitoringRunsItsTaskEveryPeriodUntilStopped()
        {
            var threads = new List<CxcHpThread>();
            int runs = 0;
            var thread = new CxcHpThread(threads, "Scheduled Tasks", () => Interlocked.Increment(ref runs), 10, ThreadPriority.Normal);
            Assert.Same(thread, Assert.Single(threads));

            thread.Start();
            for (int i = 0; i < 200 && Volatile.Read(ref runs) < 3; i++) Thread.Sleep(10);
            Assert.True(Volatile.Read(ref runs) >= 3);
            Assert.StartsWith("Scheduled Tasks: Normal", thread.AppendTextInfo());

            thread.Stop();
            Thread.Sleep(100);
            int afterStop = Volatile.Read(ref runs);
            Thread.Sleep(100);
            Assert.Equal(afterStop, Volatile.Read(ref runs));
        }

        [Fact]
        public void AThreadWithPeriodMinusOneRunsItsTaskOnce()
        {
            int runs = 0;
            var thread = new CxcHpThread(null, "Snmp Agent", () => Interlocked.Increment(ref runs), -1, ThreadPriority.BelowNormal);
            thread.Start();
            Thread.Sleep(200);
            Assert.Equal(1, Volatile.Read(ref runs));
        }
    }
}
