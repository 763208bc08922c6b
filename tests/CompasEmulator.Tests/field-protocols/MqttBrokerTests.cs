using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZalmeMex.CustLibs.Mqtt;
using ZalmeMex.Features.Mqtt;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The local MQTT broker (CompasGlobals.CompasMqttBroker), started by the program's start on CompasMqttBroker.MqttBrokerPort
    /// (1883 by default, a free port here) and stopped with it.
    /// </summary>
    [Collection("Program")]
    public class MqttBrokerTests
    {
        [Fact]
        public void TheLocalBrokerAnswersTheEchoTopicAndItsPageListsTheClient()
        {
            int port = StartedProgram.FreePort();
            CompasMqttBroker.MqttBrokerPort = port;
            try
            {
                // Twice: the broker is stopped with the program, and a second start in the same process serves again.
                for (int start = 0; start < 2; start++)
                {
                    var monitoring = StartedProgram.Start("1");
                    try
                    {
                        EchoAndPage(port, monitoring.CompasMonitoringGlobals.Webserver.Port);
                    }
                    finally
                    {
                        StartedProgram.Stop(monitoring);
                    }
                    var listener = new TcpListener(IPAddress.Loopback, port);
                    listener.Start();
                    listener.Stop();
                }
            }
            finally
            {
                CompasMqttBroker.MqttBrokerPort = 1883;
            }
        }

        [Fact]
        public void ClientsResetAtOnceLeaveTheBrokerServing()
        {
            // Reset as soon as connected (as a port scan does), a client is accepted with no remote end point left: the
            // exception this raised ended the broker's accept thread (and, in the program, the whole program).
            int port = StartedProgram.FreePort();
            CompasMqttBroker.MqttBrokerPort = port;
            var monitoring = StartedProgram.Start("1");
            try
            {
                for (int i = 0; i < 50; i++)
                {
                    var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    socket.Connect(IPAddress.Loopback, port);
                    socket.LingerState = new LingerOption(true, 0);
                    socket.Close();
                }
                var client = new MqttClient(null, "127.0.0.1", port, false, null, null, MqttSslProtocols.None);
                Assert.Equal(0, client.Connect("after-reset-clients", null, null));
                client.Disconnect();
            }
            finally
            {
                StartedProgram.Stop(monitoring);
                CompasMqttBroker.MqttBrokerPort = 1883;
            }
        }

        private static void EchoAndPage(int port, int webPort)
        {
            var client = new MqttClient(null, "127.0.0.1", port, false, null, null, MqttSslProtocols.None);
            string answer = null;
            var received = new ManualResetEvent(false);
            client.MqttMsgPublishReceived += (sender, e) =>
            {
                if (e.Topic == "test/echo/x/response")
                {
                    answer = Encoding.UTF8.GetString(e.Message);
                    received.Set();
                }
            };
            Assert.Equal(0, client.Connect("broker-test", null, null));
            try
            {
                client.Subscribe(new[] { "test/echo/x/response" }, new byte[] { 0 });
                client.Publish("test/echo/x", Encoding.UTF8.GetBytes("ping 42"));
                Assert.True(received.WaitOne(10000), "no answer on test/echo/x/response");
                Assert.Equal("ping 42", answer);

                // The page mqtt_broker.txt of the web server (logged in as its other .txt pages).
                string page = null;
                var sw = Stopwatch.StartNew();
                while (sw.Elapsed < TimeSpan.FromSeconds(30) && (page == null || !page.Contains("broker-test")))
                {
                    Thread.Sleep(200);
                    try
                    {
                        page = WebServerFixture.Send(WebServerFixture.Request(webPort, "/mqtt_broker.txt")).Text;
                    }
                    catch (WebException)
                    {
                    }
                }
                Assert.Contains("broker-test (127.0.0.1:", page);
                Assert.Contains("subscriptions: test/echo/x/response", page);
            }
            finally
            {
                client.Disconnect();
            }
        }
    }
}
