using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Mailer;
using ZalmeMex.Monitoring;
using ZalmeMex.Telnet;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults found by sweeping the running program's Telnet commands and the ways out of its events (XML post, e-mail,
    /// traps) on sites 1 and 42.
    /// </summary>
    public class SweepTelnetEventsTests
    {
        [Fact]
        public void ATelnetClientGoneBeforeItIsServedLeavesTheServerAccepting()
        {
            // ServerTelnetD's accept loop makes a TelnetConnection of each accepted socket: when that threw for a client
            // that had already reset, the loop ended and port 4001 answered nothing until its socket was collected.
            var listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                listener.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                listener.Listen(1);
                using (var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    client.Connect(listener.LocalEndPoint);
                    client.LingerState = new LingerOption(true, 0);
                    client.Close();
                }
                Thread.Sleep(200);
                var globals = (CompasGlobals)FormatterServices.GetUninitializedObject(typeof(CompasGlobals));
                new TelnetConnection(listener.Accept(), globals);
            }
            finally
            {
                listener.Close();
            }
        }

        /// <summary>A memory stream that runs an action after each write.</summary>
        sealed class WatchedStream : MemoryStream
        {
            public Action AfterWrite;

            public override void Write(byte[] buffer, int offset, int count)
            {
                base.Write(buffer, offset, count);
                AfterWrite();
            }
        }

        [Fact]
        public void TheTelnetEventDumpGoesOnWhenAnEventComesMeanwhile()
        {
            // An event added while the dump was being written (a slow client, a busy site) ended the whole program.
            var globals = new CompasGlobals(new List<ICanDriverPhy>());
            globals.Devices.InitDefaultIfNoInventory();
            var site = globals.Site;
            ElementControl addEvent = site.TableControl[511u];
            addEvent.ExecuteIfLicenceIsOk("First Test Event", globals.MyLicense);
            addEvent.ExecuteIfLicenceIsOk("Second Test Event", globals.MyLicense);

            var output = new WatchedStream();
            bool added = false;
            output.AfterWrite = () =>
            {
                if (!added)
                {
                    added = true;
                    addEvent.ExecuteIfLicenceIsOk("Event During The Dump", globals.MyLicense);
                }
            };
            var connection = (TelnetConnection)FormatterServices.GetUninitializedObject(typeof(TelnetConnection));
            connection.Writer = new StreamWriter(output) { AutoFlush = true };

            EquipmentTelnet.OutputTableEvent(site, connection);
            Assert.True(added);
            Assert.Contains("Second Test Event", Encoding.UTF8.GetString(output.ToArray()));
        }

        [Fact]
        public void TheMailsActiveAlarmsTableHasOneCellPerColumnHeader()
        {
            var globals = new CompasGlobals(new List<ICanDriverPhy>());
            globals.Devices.InitDefaultIfNoInventory();
            ElementAlarm alarm = globals.Site.TableAlarm.ItemsCopyCached[0];
            alarm.DelaySet = 0;
            alarm.MyActivationRules = () => true;
            globals.Site.ProcessAlarmState(alarm);

            string html = CompasMailer.AppendtTableOfAllActiveAlarms(globals.Site, "EN").ToString();
            Assert.Contains("<th>From</th><th>Name</th><th>Start Date-Time</th>", html);
            Assert.Contains("<td>" + alarm.Name + "</td>", html);
        }
    }
}
