using System;
using System.Net;
using System.Threading;
using Xunit;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// /entries.txt asked from the program's start on, while the emulated CAN nodes come in and
    /// their equipments are created with the standard description and reference (never written).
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
                while (DateTime.UtcNow < end)
                {
                    Assert.Equal(HttpStatusCode.OK, web.Get("/entries.txt").Status);
                    Thread.Sleep(200);
                }
                Assert.Contains("descr", web.Get("/entries.txt").Text);
            }
        }
    }
}
