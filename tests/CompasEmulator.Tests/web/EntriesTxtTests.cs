using System;
using System.Net;
using System.Threading;
using Xunit;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// /entries.txt asked from the program's start on, while the emulated CAN nodes come in and
    /// their equipments are created with the standard description and reference (never written),
    /// by three clients at once (each request rebuilds the equipments' entries).
    /// </summary>
    [Collection("Program")]
    public class EntriesTxtTests
    {
        [Fact]
        public void EntriesTxtAnswersWhileTheEquipmentsComeIn()
        {
            using (var web = new WebServerFixture())
            {
                DateTime end = DateTime.UtcNow.AddSeconds(8);
                var failures = 0;
                var clients = new Thread[3];
                for (int i = 0; i < clients.Length; i++)
                {
                    clients[i] = new Thread(() =>
                    {
                        while (DateTime.UtcNow < end)
                        {
                            try
                            {
                                if (web.Get("/entries.txt").Status != HttpStatusCode.OK) Interlocked.Increment(ref failures);
                            }
                            catch (WebException)
                            {
                                Interlocked.Increment(ref failures);
                            }
                            Thread.Sleep(100);
                        }
                    });
                    clients[i].Start();
                }
                foreach (var client in clients) client.Join();
                Assert.Equal(0, failures);
                Assert.Contains("descr", web.Get("/entries.txt").Text);
            }
        }
    }
}
