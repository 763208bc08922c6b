using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The jobs that tell others of a new alarm, from the program's start (site 1): the XML event posting to the
    /// configured URL, and the e-mail alarm summary to the configured SMTP server. An alarm of the running site is
    /// set through its own alarm processing; the program's threads post and send.
    /// Same collection as every test that starts the program (ports, static state).
    /// </summary>
    [Collection("Program")]
    public class EventNotificationJobTests
    {
        /// <summary>
        /// The target is configured before the alarm is raised, both inside one callback. The name
        /// is captured there because the alarm only exists in the started program's site, and it is
        /// returned once the done condition has ended the run.
        /// </summary>
        static string RunStarted(Action<CompasGlobals> prepare, Func<bool> done)
        {
            string alarmName = null;
            StartedProgram.Run(globals =>
            {
                prepare(globals);
                var alarm = SetAnAlarm(globals.Site);
                // Fails inside the setup, before any waiting for delivery, when processing the
                // alarm did not turn it on.
                Assert.True(alarm.IsOn);
                alarmName = alarm.Name;
            }, done);
            return alarmName;
        }

        /// <summary>
        /// The first alarm of the site tree becomes a major alarm whose rule holds: the equipment's alarm processing
        /// sets it and adds its event.
        /// </summary>
        static ElementAlarm SetAnAlarm(Equipment equ)
        {
            // Only the first alarm of an equipment is used, because the loop returns on its first
            // pass. An equipment with no alarms falls through to its sub-equipment, depth-first,
            // and null comes back when no equipment in the subtree has an alarm.
            foreach (ElementAlarm alarm in equ.TableAlarm.ItemsCopyCached)
            {
                alarm.SeverityType = SomeEnum.SeverityType.Major;
                alarm.DelaySet = 0;
                // A delay of zero and a rule that always holds give ProcessAlarmState an alarm
                // whose condition is met with no wait; the caller then asserts IsOn.
                alarm.MyActivationRules = () => true;
                equ.ProcessAlarmState(alarm);
                return alarm;
            }
            // The recursion walks a copy of the sub-equipment list made by ToArray, not the list
            // itself.
            foreach (Equipment sub in equ.ListOfSubEquipment.ToArray())
            {
                var alarm = SetAnAlarm(sub);
                if (alarm != null) return alarm;
            }
            return null;
        }

        [Fact]
        public void ANewAlarmIsPostedAsXmlToTheConfiguredUrl()
        {
            using (var server = new OneRequestHttpServer("/events/"))
            {
                var alarmName = RunStarted(g =>
                {
                    g.XmlEventPoster.PostLoginPrimary = "compas";
                    g.XmlEventPoster.PostPasswordPrimary = "secret";
                    g.XmlEventPoster.PostTargetUrlPrimary = server.Url;
                }, () => server.Received(0));
                Assert.NotNull(server.Body);
                Assert.Contains("type=\"alarm set\"", server.Body);
                Assert.Contains(">" + alarmName + "</event>", server.Body);
                Assert.Equal("text/xml", server.ContentType);
                // Basic authorization is the base64 of login and password joined by a colon, here
                // "compas:secret" from the primary login and password set in the setup.
                Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("compas:secret")), server.Authorization);
            }
        }

        /// <summary>
        /// A one-message SMTP server on 127.0.0.1:25, the port the program's mailer uses (it sets no other).
        /// </summary>
        sealed class SmtpSink : IDisposable
        {
            /// <summary>
            /// The listener takes the fixed port 25 on loopback as the object is built, so the
            /// constructor fails when another socket already holds that port.
            /// </summary>
            readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 25);
            readonly Thread _thread;
            /// <summary>
            /// Message is written by the serving thread and read by the test thread, hence
            /// volatile. Commands is locked while it is filled; the test reads it only after Done,
            /// once that thread has ended.
            /// </summary>
            public volatile string Message;
            public readonly List<string> Commands = new List<string>();

            public SmtpSink()
            {
                _listener.Start();
                _thread = new Thread(Serve) { IsBackground = true };
                _thread.Start();
            }

            /// <summary>
            /// Done turns true once the serving thread has returned, which happens after QUIT, a
            /// closed connection, a read timeout or a socket error.
            /// </summary>
            public bool Done { get { return !_thread.IsAlive; } }

            void Serve()
            {
                try
                {
                    using (var client = _listener.AcceptTcpClient())
                    {
                        // Each read waits at most 30 s. A timeout surfaces as an IOException from
                        // the reader, which is caught below and ends the thread.
                        client.ReceiveTimeout = 30000;
                        var stream = client.GetStream();
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                        // An SMTP client waits for this 220 greeting before it sends its first
                        // command.
                        writer.WriteLine("220 127.0.0.1 ready");
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            lock (Commands) Commands.Add(line);
                            // The verb is the first four characters upper-cased, so "MAIL
                            // FROM:<a@b>" gives "MAIL" and lower-case commands match alike. Every
                            // command other than DATA and QUIT is answered "250 ok".
                            var verb = line.Length >= 4 ? line.Substring(0, 4).ToUpperInvariant() : line.ToUpperInvariant();
                            if (verb == "DATA")
                            {
                                writer.WriteLine("354 go on");
                                var data = new StringBuilder();
                                // Message lines are gathered until the lone "." that ends SMTP
                                // data. Lines beginning with a dot are kept exactly as they were
                                // sent.
                                while ((line = reader.ReadLine()) != null && line != ".")
                                    data.AppendLine(line);
                                Message = data.ToString();
                                writer.WriteLine("250 queued");
                            }
                            else if (verb == "QUIT")
                            {
                                writer.WriteLine("221 bye");
                                break;
                            }
                            else
                            {
                                writer.WriteLine("250 ok");
                            }
                        }
                    }
                }
                catch (IOException)
                {
                }
                catch (SocketException)
                {
                }
            }

            public void Dispose()
            {
                // Stopping the listener closes its socket, which breaks a still-pending accept
                // with a SocketException. A sink that never got a client therefore still ends, and
                // Join waits at most 5 s for it.
                _listener.Stop();
                _thread.Join(5000);
            }
        }

        [Fact]
        public void ANewAlarmSendsTheSummaryMailToTheConfiguredSmtpServer()
        {
            using (var sink = new SmtpSink())
            {
                CompasGlobals globals = null;
                var alarmName = RunStarted(g =>
                {
                    globals = g;
                    var mailer = g.MailerInfo;
                    mailer.SmtpEnabled.SetFromString("True");
                    mailer.SmtpServer.SetFromString("127.0.0.1");
                    mailer.SmtpSender.SetFromString("compas@site.example");
                    // The recipient list has an empty entry between its semicolons; the RCPT TO
                    // check below shows that the address after it is still used.
                    mailer.SmtpRecipients.SetFromString("noc@site.example; ;ops@site.example");
                }, () => sink.Done && !globals.MailerInfo.NeedToSendMail);

                Assert.NotNull(sink.Message);
                Assert.Contains("Subject: Comp@s - Summary", sink.Message);
                Assert.Contains("<h3>Active Alarms</h3>", sink.Message);
                Assert.Contains("<td>" + alarmName + "</td>", sink.Message);
                Assert.Contains("MAIL FROM:<compas@site.example>", string.Join("\n", sink.Commands));
                Assert.Contains("RCPT TO:<ops@site.example>", string.Join("\n", sink.Commands));
            }
        }
    }
}
