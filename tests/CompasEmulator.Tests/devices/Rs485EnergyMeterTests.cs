using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Xunit;
using ZalmeMex.Elements;
using ZalmeMex.Equipments;
using ZalmeMex.ModbusDevice;
using ZalmeMex.Monitoring;
using ZalmeMex.Serial;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// An RS485 energy meter given by the energy system's RS485 configuration (setting 150, "PM9C(3)") is made by
    /// DeviceInfoRs485.GetCorrespondingDevice and, unlinked, handed by the slow refresh (ManageUnlinkNodes) to the energy
    /// system, which makes its elements and takes them; the Modbus master thread then reads it over Modbus RTU on the
    /// serial driver. The test plays the meter on a pseudo-terminal (SerialPeer) set into the program's serial driver.
    /// </summary>
    [Collection("Program")]
    public class Rs485EnergyMeterTests
    {
        [Fact]
        public void APm9cMeterConfiguredInTheEnergySystemIsReadOverModbusRtu()
        {
            // PM9C measurement block (holding registers 1000-1055, two words a value) and configuration (100-104).
            var measures = new ushort[56];
            measures[1] = 12340;                  // I1: 12.340 A
            measures[8] = 6; measures[9] = 6784;  // U12: 6 x 65536 + 6784 = 400000 -> 400.000 V
            measures[21] = 5000;                  // frequency: 50.00 Hz
            measures[23] = 0xFF6A;                // Ptot: -150 -> -1.50 kW
            var configuration = new ushort[] { 50, 25, 1, 0, 15 }; // system type 1 (3-3 Ct): no neutral

            using (var peer = new SerialPeer())
            {
                int answered = 0;
                bool stop = false;
                var meterThread = new Thread(() =>
                {
                    while (!stop)
                    {
                        byte[] request = peer.Read(8, 200);
                        if (request.Length != 8 || request[0] != 3 || request[1] != 3 || !CrcIsRight(request))
                            continue;
                        int start = (request[2] << 8) | request[3];
                        int count = (request[4] << 8) | request[5];
                        ushort[] block = start == 1000 ? measures : start == 100 ? configuration : null;
                        if (block == null || count != block.Length)
                            continue;
                        var answer = new byte[5 + 2 * count];
                        answer[0] = 3;
                        answer[1] = 3;
                        answer[2] = (byte)(2 * count);
                        for (int i = 0; i < count; i++)
                        {
                            answer[3 + 2 * i] = (byte)(block[i] >> 8);
                            answer[4 + 2 * i] = (byte)block[i];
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
                    g.Devices.SerialDriver = new LowLevelSerialDriver();
                    peer.PutInto(g.Devices.SerialDriver);
                });
                try
                {
                    CompasGlobals globals = monitoring.CompasMonitoringGlobals;
                    EnergySystem energySystem = globals.Site.EnergySystem1;
                    // The setting's own setter (the web and SNMP set it behind the Metering licence).
                    Assert.Equal(SomeEnum.SetValueCode.Ok, energySystem.TableConfig[150].Set("PM9C(3)"));
                    Assert.IsType<ModbusDevicePm9C>(globals.Devices.GetRs485ModbusDevice(3));

                    Func<ElementData> i1 = () => energySystem.TableData.FirstOrDefault(d => d.Id == 1300);
                    Func<ElementData> neutral = () => energySystem.TableData.FirstOrDefault(d => d.Id == 1303);
                    var sw = Stopwatch.StartNew();
                    while ((i1()?.GetString() != "12.34" || neutral()?.Disabled != true) && sw.Elapsed < TimeSpan.FromSeconds(30))
                        Thread.Sleep(200);

                    Assert.True(answered > 0, "the meter got no request");
                    // Meter at address 3: ids from 1300 (I1, then I2 ...), its group named after its address.
                    Assert.Equal("12.34", i1()?.GetString());
                    Assert.Equal("Energy Meter PM9C 3", i1().Group);
                    Assert.Equal("400.00", energySystem.TableData.First(d => d.Id == 1304 && d.Name == "U12").GetString());
                    Assert.Equal("50.00", energySystem.TableData.First(d => d.Id == 1310).GetString());
                    Assert.Equal("-1.50", energySystem.TableData.First(d => d.Id == 1311).GetString());
                    Assert.True(neutral().Disabled); // IN, not wired in system type 1
                    Assert.False(energySystem.TableAlarm.First(a => a.Id == 1300 && a.Name == "Communication Lost").MyActivationRules());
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
        private static ushort Crc(byte[] frame, int length)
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

        private static bool CrcIsRight(byte[] frame)
        {
            ushort crc = Crc(frame, frame.Length - 2);
            return frame[frame.Length - 2] == (byte)crc && frame[frame.Length - 1] == (byte)(crc >> 8);
        }
    }
}
