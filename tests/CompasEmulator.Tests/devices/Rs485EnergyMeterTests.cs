using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.ModbusDevice;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.SerialBus;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// An RS485 energy meter given by the energy system's RS485 configuration (setting 150, e.g. "PM9C(3)") is made by
    /// DeviceInfoRs485.GetCorrespondingDevice and, unlinked, handed by the slow refresh (ManageUnlinkNodes) to the energy
    /// system, which makes its elements (ids from 1000 + 100 x address) and takes them; the Modbus master thread then reads
    /// it over Modbus RTU on the serial driver. The test plays the meter on a pseudo-terminal (SerialPeer) set into the
    /// program's serial driver, answering reads of holding registers from the registers it sets.
    /// </summary>
    [Collection("Program")]
    public class Rs485EnergyMeterTests
    {
        [Fact]
        public void APm9cMeterConfiguredInTheEnergySystemIsReadOverModbusRtu()
        {
            // PM9C: measurement block from register 1000 (two words a value, high word first), configuration from 100.
            var registers = new Dictionary<int, ushort>
            {
                [1001] = 12340,                 // I1: 12.340 A
                [1008] = 6, [1009] = 6784,      // U12: 6 x 65536 + 6784 = 400000 -> 400.000 V
                [1021] = 5000,                  // frequency: 50.00 Hz
                [1022] = 0xFFFF, [1023] = 0xFF6A, // Ptot: -150 (32-bit) -> -1.50 kW
                [102] = 1                       // system type 1 (3-3 Ct): no neutral
            };
            PlayMeter(3, registers, "PM9C(3)", es =>
            {
                // Meter at address 3: ids from 1300 (I1, then I2 ...), its group named after its address.
                Assert.Equal("12.34", Data(es, 1300).GetString());
                Assert.Equal("Energy Meter PM9C 3", Data(es, 1300).Group);
                Assert.Equal("U12", Data(es, 1304).Name);
                Assert.Equal("400.00", Data(es, 1304).GetString());
                Assert.Equal("50.00", Data(es, 1310).GetString());
                Assert.Equal("-1.50", Data(es, 1311).GetString());
                Assert.False(es.TableAlarm.First(a => a.Id == 1300 && a.Name == "Communication Lost").MyActivationRules());
                // The control "Reset All" is written to register 200 (0x1000) at the next read.
                Assert.Equal(SomeEnum.SetValueCode.CommandExecuted, es.TableControl.First(c => c.Id == 1304 && c.Name == "Reset All").ExecuteIfLicenceIsOk("", es.CompasMonitoringGlobals.MyLicense));
                var sw = Stopwatch.StartNew();
                while (Register(registers, 200) != 0x1000 && sw.Elapsed < TimeSpan.FromSeconds(10))
                    Thread.Sleep(100);
                Assert.Equal(0x1000, Register(registers, 200));
            }, es => Data(es, 1300)?.GetString() == "12.34" && Data(es, 1303)?.Disabled == true); // IN off in system type 1
        }

        [Fact]
        public void AnIem3150MeterDecodesItsFloatAndCounterRegisters()
        {
            // IEM3150: IEEE floats (two registers, high word first) and 64-bit energy counters in Wh (four registers).
            var registers = new Dictionary<int, ushort>
            {
                [2015] = 0, [2016] = 50,        // power system 0 (1PH2W L-N): one phase only; nominal 50 Hz
                [2999] = 0x4120,                // I1: 10.0 A
                [3059] = 0xC0A0,                // Ptot: -5.0 kW
                [3205] = 0x0012, [3206] = 0xD687 // active energy total: 1234567 Wh -> 1234.567 kWh
            };
            PlayMeter(4, registers, "IEM3150(4)", es =>
            {
                Assert.Equal("Energy Meter IEM3150 4", Data(es, 1400).Group);
                Assert.Equal("-5.00", Data(es, 1410).GetString());
                Assert.True(Data(es, 1401).Disabled); // I2
            }, es => Data(es, 1400)?.GetString() == "10.00" && Data(es, 1412)?.GetString() == "1234.57");
        }

        private static int Register(Dictionary<int, ushort> registers, int number)
        {
            ushort value;
            lock (registers)
                return registers.TryGetValue(number, out value) ? value : -1;
        }

        private static ElementData Data(EnergySystem energySystem, uint id)
        {
            return energySystem.TableData.FirstOrDefault(d => d.Id == id);
        }

        /// <summary>
        /// Starts the program (no site emulation) with its serial driver on a SerialPeer that answers reads of holding
        /// registers at the address given (registers not set read 0), sets the RS485 configuration, waits (at most 30 s)
        /// until done holds, then checks.
        /// </summary>
        private static void PlayMeter(byte address, Dictionary<int, ushort> registers, string configuration, Action<EnergySystem> check, Func<EnergySystem, bool> done)
        {
            using (var peer = new SerialPeer())
            {
                int answered = 0;
                bool stop = false;
                var meterThread = new Thread(() =>
                {
                    while (!stop)
                    {
                        byte[] request = peer.Read(8, 200);
                        if (request.Length != 8 || request[0] != address || !CrcIsRight(request))
                            continue;
                        int start = (request[2] << 8) | request[3];
                        int count = (request[4] << 8) | request[5];
                        if (request[1] == 6) // write single register: kept, and the request echoed
                        {
                            lock (registers)
                                registers[start] = (ushort)count;
                            Thread.Sleep(20);
                            peer.Write(request);
                            continue;
                        }
                        if (request[1] != 3)
                            continue;
                        var answer = new byte[5 + 2 * count];
                        answer[0] = address;
                        answer[1] = 3;
                        answer[2] = (byte)(2 * count);
                        for (int i = 0; i < count; i++)
                        {
                            ushort value;
                            lock (registers)
                                registers.TryGetValue(start + i, out value);
                            answer[3 + 2 * i] = (byte)(value >> 8);
                            answer[4 + 2 * i] = (byte)value;
                        }
                        ushort crc = Crc(answer, answer.Length - 2);
                        answer[answer.Length - 2] = (byte)crc;
                        answer[answer.Length - 1] = (byte)(crc >> 8);
                        Thread.Sleep(20); // a meter's turnaround: the driver drops what comes in while it writes
                        peer.Write(answer);
                        Interlocked.Increment(ref answered);
                    }
                }) { IsBackground = true };
                meterThread.Start();

                var monitoring = StartedProgram.Start("0", g =>
                {
                    g.SerialMgr = new SerialMgr(g, 1);
                    peer.PutInto(LowLevelSerialDriver.CreateOrGetSerialMaster(g.SerialMgr));
                });
                try
                {
                    CompasGlobals globals = monitoring.CompasMonitoringGlobals;
                    EnergySystem energySystem = globals.Site.EnergySystem1;
                    // The setting's own setter (the web and SNMP set it behind the Metering licence).
                    Assert.Equal(SomeEnum.SetValueCode.Ok, energySystem.TableConfig[150].Set(configuration));
                    Assert.NotNull(globals.Devices.GetRs485ModbusDevice(address));

                    var sw = Stopwatch.StartNew();
                    while (!done(energySystem) && sw.Elapsed < TimeSpan.FromSeconds(30))
                        Thread.Sleep(200);

                    Assert.True(answered > 0, "the meter got no request");
                    Assert.True(done(energySystem));
                    check(energySystem);
                }
                finally
                {
                    StartedProgram.Stop(monitoring);
                    stop = true;
                    meterThread.Join(2000);
                }
            }
        }

        /// <summary>The Modbus RTU CRC-16 (polynomial 0xA001 reflected, start 0xFFFF), low byte sent first.</summary>
        internal static ushort Crc(byte[] frame, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= frame[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return crc;
        }

        internal static bool CrcIsRight(byte[] frame)
        {
            ushort crc = Crc(frame, frame.Length - 2);
            return frame[frame.Length - 2] == (byte)crc && frame[frame.Length - 1] == (byte)(crc >> 8);
        }
    }
}
