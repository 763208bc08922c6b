/*
 * Two tests on RS485 bus 1, each built on a bare CompasGlobals with no CAN drivers and no started
 * program. The first checks that the shared port's driver keeps exclusive access with the caller
 * that wrote a request until that caller releases it. The second checks that setting the Modbus
 * RTU slave mode twice leaves only the newer slave with MustRun set.
 */
using System.Collections.Generic;
using Xunit;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.SerialBus;
using ZalmeMex.Monitoring;

namespace CompasEmulator.Tests
{
    /// <summary>
    /// The RS485 bus 1 (SerialMgr) and its shared port (LowLevelSerialDriver), without a started program. The devices
    /// polled on the bus: devices/Rs485BusFaultTests and devices/Rs485EnergyMeterTests.
    /// </summary>
    public class SerialBusTests
    {
        [Fact]
        public void TheCallerThatWritesARequestKeepsThePortForTheReply()
        {
            using (var peer = new SerialPeer())
            {
                var driver = LowLevelSerialDriver.CreateOrGetSerialMaster(new SerialMgr(new CompasGlobals(new List<ICanDriverPhy>()), 1));
                peer.PutInto(driver);
                Assert.True(driver.GetExclusiveAccess());
                driver.Write(new byte[] { 1, 3, 0, 0, 0, 1, 0x84, 0x0A });
                // The access taken before the write is still held, so a second request for it
                // fails.
                Assert.False(driver.GetExclusiveAccess());
                // Releasing here is what lets the next request for access succeed.
                driver.ReleaseExlusiveAccess();
                Assert.True(driver.GetExclusiveAccess());
            }
        }

        [Fact]
        public void SettingTheModbusSlaveModeAgainLeavesOneSlaveListening()
        {
            var serialMgr = new SerialMgr(new CompasGlobals(new List<ICanDriverPhy>()), 1);
            serialMgr.AfterAllFeaturesStarted();
            Assert.True(serialMgr.UpdateRs485Configuration("MODBUS_RTU_SLAVE"));
            ModbusSerialSlave first = serialMgr.ModbusSerialSlave;
            Assert.True(serialMgr.UpdateRs485Configuration("MODBUS_RTU_SLAVE"));
            ModbusSerialSlave second = serialMgr.ModbusSerialSlave;
            bool firstListens = first.MustRun, secondListens = second.MustRun;
            // Both flags are read first and then cleared before any assert, so neither slave is
            // left listening if an assert fails.
            first.MustRun = second.MustRun = false;
            Assert.False(firstListens);
            Assert.True(secondListens);
        }
    }
}
