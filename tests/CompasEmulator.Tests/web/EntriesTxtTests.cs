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
    public class EntriesTxtTests : IClassFixture<WebServerFixture>
    {
        private readonly WebServerFixture _web;

        public EntriesTxtTests(WebServerFixture web)
        {
            _web = web;
        }

        [Fact]
        public void EntriesTxtAnswersWhileTheEquipmentsComeIn()
        {
            DateTime end = DateTime.UtcNow.AddSeconds(8);
            while (DateTime.UtcNow < end)
            {
                var answer = _web.Get("/entries.txt");
                Assert.Equal(HttpStatusCode.OK, answer.Status);
                Thread.Sleep(200);
            }
            Assert.Contains("descr", _web.Get("/entries.txt").Text);
        }
    }
}
