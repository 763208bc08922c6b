using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Xunit;
using ZalmeMex.Authentication;
using ZalmeMex.CustLibs.Mqtt;
using ZalmeMex.Elements;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The MQTT link (CompasMqtt, thread "MQTT") of the started program, set through the site's settings 171..177 and its
    /// "Apply" control 171, connects to a broker of the test (the program's own CustLibs MqttBroker on 127.0.0.1) and answers an HTTP
    /// request published on its topic with the page of the program's web server.
    /// </summary>
    [Collection("Program")]
    public class MqttLinkTests
    {
        [Fact]
        public void AnHttpRequestPublishedOnTheLinksTopicIsAnsweredWithTheWebServersPage()
        {
            int brokerPort = StartedProgram.FreePort();
            var broker = new MqttBroker(null, brokerPort);
            broker.Start();
            // The users' list is static: empty, as in a new process, before StartApplication adds the default users.
            var monitoring = StartedProgram.Start("1", globals => Authenticator.CompasUsers.Clear());
            var client = new MqttClient(null, "127.0.0.1", brokerPort, false, null, null, MqttSslProtocols.None);
            try
            {
                CompasGlobals globals = monitoring.CompasMonitoringGlobals;
                var site = globals.Site;
                // The settings' own setters (the web and SNMP set them behind the Premium licence), then "Apply".
                Assert.Equal(SomeEnum.SetValueCode.Ok, site.TableConfig[172u].Set("127.0.0.1"));
                Assert.Equal(SomeEnum.SetValueCode.Ok, site.TableConfig[173u].Set(brokerPort.ToString()));
                Assert.Equal(SomeEnum.SetValueCode.Ok, site.TableConfig[175u].Set("user:secret"));
                Assert.Equal(SomeEnum.SetValueCode.Ok, site.TableConfig[176u].Set("cluster1"));
                Assert.Equal(SomeEnum.SetValueCode.Ok, site.TableConfig[171u].Set("True"));
                Assert.Equal(SomeEnum.SetValueCode.CommandExecuting, site.TableControl[171u].ExecuteIfLicenceIsOk("1", globals.MyLicense));

                var sw = Stopwatch.StartNew();
                while (!globals.CompasMqtt.IsConnected() && sw.Elapsed < TimeSpan.FromSeconds(30))
                {
                    Thread.Sleep(100);
                }
                Assert.Equal("Connected", globals.CompasMqtt.GetState());

                string topic = "cluster1/compas/" + globals.NetConnection.MacAddressString + "/http_request/7";
                string answer = null;
                var answered = new ManualResetEvent(false);
                client.MqttMsgPublishReceived += (sender, e) =>
                {
                    if (e.Topic == topic.Replace("request", "response"))
                    {
                        answer = Encoding.UTF8.GetString(e.Message);
                        answered.Set();
                    }
                };
                client.Connect("test", null, null);
                client.Subscribe(new[] { topic.Replace("request", "response") }, new byte[] { 0 });
                byte[] request = Encoding.ASCII.GetBytes("GET /threads.txt HTTP/1.1\r\nHost: 127.0.0.1\r\nAuthorization: Basic "
                    + Convert.ToBase64String(Encoding.UTF8.GetBytes(WebServerFixture.User + ":" + WebServerFixture.Password)) + "\r\n\r\n");
                // Published again each second: the link subscribes just after it is connected.
                for (int i = 0; i < 20 && !answered.WaitOne(i == 0 ? 0 : 1000); i++)
                {
                    client.Publish(topic, request);
                }

                Assert.True(answered.WaitOne(10000), "no answer on " + topic.Replace("request", "response"));
                Assert.StartsWith("HTTP/1.1 200", answer);
                Assert.Contains("Web Server: ", answer);
                Assert.Contains("MQTT: ", answer);
            }
            finally
            {
                client.Disconnect();
                StartedProgram.Stop(monitoring);
                broker.Stop();
            }
        }
    }
}
