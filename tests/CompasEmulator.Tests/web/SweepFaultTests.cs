using System.Net;
using System.Threading;
using Xunit;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using ZalmeMex.WebSrv;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by running each site of the catalogue and crawling its web pages.
    /// </summary>
    [Collection("Program")]
    public class WebSweepFaultTests
    {
        [Fact]
        public void DataRecordCsvAnswersOnASiteWithoutDcSystem()
        {
            using (var site = new EmulatedSite("0"))
            {
                var answer = WebServerFixture.Send(WebServerFixture.Request(site.Globals.Webserver.Port, "/data_record.csv"));
                Assert.Equal(HttpStatusCode.NotFound, answer.Status);
            }
        }

        [Fact]
        public void CustomStorageIsTakenOnlyUnderItsFolder()
        {
            // ?custom_storage= names the folder the custom2 pages are read from, a folder under C:\test.
            try
            {
                foreach (var storage in new[] { "C:/test/site55", "D:/pages" })
                {
                    var request = new HttpReq(null);
                    request.ModifyRequestedFile("/custom2/view.html?custom_storage=" + storage);
                    request.CheckCustomStorage();
                }
                Assert.Equal(@"C:\test\site55", HttpFileProcessor.CustomStorage);
            }
            finally
            {
                HttpFileProcessor.CustomStorage = @"C:\test";
            }
        }

        [Fact]
        public void WebServerThreadEndsWhenStopped()
        {
            // The program's "Web Server" thread (a foreground thread) listens in StartListening until Terminate calls
            // StopListening; a thread still listening kept the program from ending on Enter.
            for (int i = 0; i < 50; i++)
            {
                var listener = new RequestListener(new CompasDebug(null));
                int port = StartedProgram.FreePort();
                var thread = new Thread(() => listener.StartListening(port)) { IsBackground = true };
                thread.Start();
                Thread.Sleep(20);
                listener.StopListening();
                Assert.True(thread.Join(1000), "the listening thread still waits after stop " + i);
            }
        }
    }
}
