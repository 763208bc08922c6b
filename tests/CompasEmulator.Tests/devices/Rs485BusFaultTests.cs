using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.SerialBus;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// Faults on the RS485 bus as the program runs it: the energy system's RS485 configuration (setting 150) names the
    /// meters, the "Modbus Master" thread reads them over Modbus RTU on the serial driver, here a SerialPeer on which the
    /// test plays several meters (one per address, each from its own registers) that it can silence or make answer
    /// with a wrong CRC.
    /// </summary>
    [Collection("Program")]
    public class Rs485BusFaultTests
    {
        private enum Reply { Answer, Silent, BadCrc }

        private sealed class Meter
        {
            public readonly Dictionary<int, ushort> Registers = new Dictionary<int, ushort>();
            public volatile Reply Reply = Reply.Answer;
        }

        // Two meters on the bus: each read into its own elements; one that answers with a wrong CRC raises its
        // "Communication Lost" (its values are not taken) and clears it when it answers again; when it stops answering
        // it raises it again while the other meter is still read.
        [Fact]
        public void AMeterThatStopsAnsweringRaisesCommunicationLostUntilItAnswersAgain()
        {
            var pm9c = new Meter();
            pm9c.Registers[1001] = 12340;                  // I1: 12.34 A
            var iem = new Meter();
            iem.Registers[2999] = 0x4120;                  // I1: 10.0 A
            OnBus(new Dictionary<byte, Meter> { [3] = pm9c, [4] = iem }, "PM9C(3);IEM3150(4)", es =>
            {
                Func<uint, ElementAlarm> lost = id => es.TableAlarm.First(a => a.Id == id && a.Name == "Communication Lost");
                Assert.True(WaitFor(() => Data(es, 1300)?.GetString() == "12.34" && Data(es, 1400)?.GetString() == "10.00"));
                Assert.False(lost(1300).MyActivationRules());

                lock (pm9c.Registers)
                    pm9c.Registers[1001] = 5000;           // 5.00 A, but under a wrong CRC: not taken
                pm9c.Reply = Reply.BadCrc;
                Assert.True(WaitFor(() => lost(1300).MyActivationRules()), "a wrong CRC raises no Communication Lost");
                Assert.Equal("12.34", Data(es, 1300).GetString());

                pm9c.Reply = Reply.Answer;
                Assert.True(WaitFor(() => !lost(1300).MyActivationRules() && Data(es, 1300).GetString() == "5.00"));

                pm9c.Reply = Reply.Silent;
                Assert.True(WaitFor(() => lost(1300).MyActivationRules()), "a silent meter raises no Communication Lost");
                lock (iem.Registers)
                    iem.Registers[2999] = 0x4130;          // I1: 11.0 A: the other meter is still read
                Assert.True(WaitFor(() => Data(es, 1400).GetString() == "11.00"));
                Assert.False(lost(1400).MyActivationRules());
            });
        }

        // Changing the configuration: a meter taken out of it leaves the inventory, the Modbus master's list and the
        // energy system (its elements go); a bad address is refused and the configuration kept.
        [Fact]
        public void AMeterTakenOutOfTheConfigurationLeavesTheEnergySystem()
        {
            OnBus(new Dictionary<byte, Meter> { [3] = new Meter(), [4] = new Meter() }, "PM9C(3);IEM3150(4)", es =>
            {
                CompasGlobals globals = es.CompasMonitoringGlobals;
                Assert.True(WaitFor(() => Data(es, 1300) != null && Data(es, 1400) != null));

                Assert.Equal(SomeEnum.SetValueCode.Ok, es.TableConfig[150].Set("IEM3150(4)"));
                Assert.Null(globals.Devices.GetRs485ModbusDevice(3));
                Assert.Single(globals.Devices.DicoRs485ModbusDevice.Values);
                Assert.Null(Data(es, 1300));
                Assert.DoesNotContain(es.TableAlarm, a => a.Id == 1300);
                Assert.DoesNotContain(es.TableControl, c => c.Id == 1304);
                Assert.NotNull(Data(es, 1400));

                Assert.Equal(SomeEnum.SetValueCode.BadArgument, es.TableConfig[150].Set("PM9C(x)"));
                Assert.Equal("IEM3150(4)", es.TableConfig[150].Get());
                Assert.NotNull(globals.Devices.GetRs485ModbusDevice(4));
            });
        }

        // Decoding as the other versions of these meters map them: the PM9C's signed powers are 32-bit (high word
        // first), so 400.00 kW stays positive; the IEM3150's line-to-line voltages start at register 3019 (U12), two
        // registers before its U23.
        [Fact]
        public void MetersDecodePowersAboveSixteenBitsAndLineVoltagesFromTheirRegisters()
        {
            var pm9c = new Meter();
            pm9c.Registers[1023] = 40000;                              // Ptot: 0x0000:0x9C40 = 40000 -> 400.00 kW
            pm9c.Registers[1044] = 0xFFFF; pm9c.Registers[1045] = 0xFF6A; // P1: -150 -> -1.50 kW
            var iem = new Meter();
            iem.Registers[2999] = 0x4120;                              // I1: 10.0 A
            iem.Registers[3019] = 0x43C8;                              // U12: 400.0 V
            iem.Registers[3021] = 0x43C9;                              // U23: 402.0 V
            OnBus(new Dictionary<byte, Meter> { [3] = pm9c, [4] = iem }, "PM9C(3);IEM3150(4)", es =>
            {
                Assert.True(WaitFor(() => Data(es, 1322)?.GetString() == "-1.50" && Data(es, 1400)?.GetString() == "10.00"));
                Assert.Equal("400.00", Data(es, 1311).GetString());
                Assert.Equal("400.00", Data(es, 1403).GetString());
                Assert.Equal("402.00", Data(es, 1404).GetString());
            });
        }

        private static bool WaitFor(Func<bool> condition)
        {
            var sw = Stopwatch.StartNew();
            while (!condition() && sw.Elapsed < TimeSpan.FromSeconds(20))
                Thread.Sleep(200);
            return condition();
        }

        private static ElementData Data(EnergySystem energySystem, uint id)
        {
            return energySystem.TableData.FirstOrDefault(d => d.Id == id);
        }

        /// <summary>
        /// Starts the program (no site emulation) with its serial driver on a SerialPeer that plays the meters given (by
        /// address: reads of holding registers, writes of one register echoed), sets the RS485 configuration by the
        /// setting's own setter (the web and SNMP set it behind the Metering licence), then checks.
        /// </summary>
        private static void OnBus(Dictionary<byte, Meter> meters, string configuration, Action<EnergySystem> check)
        {
            using (var peer = new SerialPeer())
            {
                bool stop = false;
                var busThread = new Thread(() =>
                {
                    while (!stop)
                    {
                        byte[] request = peer.Read(8, 200);
                        Meter meter;
                        if (request.Length != 8 || !meters.TryGetValue(request[0], out meter) || !Rs485EnergyMeterTests.CrcIsRight(request) || meter.Reply == Reply.Silent)
                            continue;
                        int start = (request[2] << 8) | request[3];
                        int count = (request[4] << 8) | request[5];
                        byte[] answer;
                        if (request[1] == 6)
                        {
                            lock (meter.Registers)
                                meter.Registers[start] = (ushort)count;
                            answer = request;
                        }
                        else
                        {
                            answer = new byte[5 + 2 * count];
                            answer[0] = request[0];
                            answer[1] = 3;
                            answer[2] = (byte)(2 * count);
                            for (int i = 0; i < count; i++)
                            {
                                ushort value;
                                lock (meter.Registers)
                                    meter.Registers.TryGetValue(start + i, out value);
                                answer[3 + 2 * i] = (byte)(value >> 8);
                                answer[4 + 2 * i] = (byte)value;
                            }
                            ushort crc = Rs485EnergyMeterTests.Crc(answer, answer.Length - 2);
                            answer[answer.Length - 2] = (byte)crc;
                            answer[answer.Length - 1] = (byte)(crc >> 8);
                        }
                        if (meter.Reply == Reply.BadCrc)
                            answer[answer.Length - 1] ^= 0x55;
                        Thread.Sleep(20); // a meter's turnaround: the driver drops what comes in while it writes
                        peer.Write(answer);
                    }
                }) { IsBackground = true };
                busThread.Start();

                var monitoring = StartedProgram.Start("0", g =>
                {
                    g.SerialMgr = new SerialMgr(g, 1);
                    peer.PutInto(LowLevelSerialDriver.CreateOrGetSerialMaster(g.SerialMgr));
                });
                try
                {
                    EnergySystem energySystem = monitoring.CompasMonitoringGlobals.Site.EnergySystem1;
                    Assert.Equal(SomeEnum.SetValueCode.Ok, energySystem.TableConfig[150].Set(configuration));
                    check(energySystem);
                }
                finally
                {
                    StartedProgram.Stop(monitoring);
                    stop = true;
                    busThread.Join(2000);
                }
            }
        }
    }
}
