/*
 * Builds the relay, battery-test and low-voltage-disconnect commands for a DC system that has an
 * MCU master node and optional MCU slave nodes. Each private method reads configuration from
 * ProxyOptions and DcSysModel, evaluates alarm expressions, and either writes the results to
 * CANopen node objects or raises flags and events on MyDcSystem and MyBattery.
 * CheckForCronBatteryTest and ManageLvd keep private flags between calls, so they act once on the
 * first call and then change behaviour on later calls.
 */
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Features;
using ZalmeMex.Features.Strings;
using ZalmeMex.Models;
using System;

namespace ZalmeMex.Devices.CanOpen.Landatra
{
    public partial class ProxyDcSystemCar : EquipmentProxy.ProxyDcSystem
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateRelaysOnMcuMaster()
		{
            // The vector is rebuilt from the system's relay vector on every call, so alarm bits
            // and pulse toggles do not carry over from one call to the next.
            RelayVector = MyDcSystem.GetRelayVector(4);
            if (ProxyOptions.NumberOfRelays > 0)
			{
                // One try block covers all four alarms and the PLD check. An exception in any
                // evaluation skips the evaluations after it but still lets the pulses and the
                // write to the node run.
                try
                {
                    if (RelayVector != 0) { GC.KeepAlive(RelayVector); }
                    // Each true alarm ORs in its own bit: alarm 1 is 0x1 and alarm 4 is 0x8.
                    if (EvalDryAlarm1.GetBoolFromEval()) { RelayVector |= 1; }
                    if (EvalDryAlarm2.GetBoolFromEval()) { RelayVector |= 2; }
                    if (EvalDryAlarm3.GetBoolFromEval()) { RelayVector |= 4; }
                    if (EvalDryAlarm4.GetBoolFromEval()) { RelayVector |= 8; }

                    // MustCommandPld follows EvalPld1 only when the options declare a PLD.
                    // Otherwise it keeps its last value.
                    if (ProxyOptions.HasPld)
					{
                        if (EvalPld1.GetBoolFromEval())
						{
                            this.MustCommandPld = true;
                        }
                        else
						{
                            this.MustCommandPld = false;
                        }
                    }
                } catch (System.Exception exc) { CompasGlobals.Debug.DebugStringsExceptions.AddException(exc); }
                

                // Pulse the specified dry-relays
                if (CounterRelayPulse1 > 0 ) { CounterRelayPulse1--; RelayVector ^= 1u; }
                // Each nonzero counter inverts its bit for one call and counts down. For example,
                // a counter of 3 on relay 2 inverts bit 0x2 on the next three calls, whatever the
                // alarm evaluation produced.
                if (CounterRelayPulse2 > 0 ) { CounterRelayPulse2--; RelayVector ^= 2u; }
                if (CounterRelayPulse3 > 0 ) { CounterRelayPulse3--; RelayVector ^= 4u; }
                if (CounterRelayPulse4 > 0 ) { CounterRelayPulse4--; RelayVector ^= 8u; }

                // The final vector, including any pulse inversions, is passed with the master
                // node's relay object.
                Features.CanOpen.CanOpenNode.CheckAndUpdateIfNecessary(RelayVector, MyNodeMcuMaster.CoVectorRelays);

            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckForCronBatteryTest()
		{
            // The check runs only when the MCU manages the battery.
            if (ProxyOptions.McuManageBattery)
            {
                // The flag stays true for the whole scheduled minute, so this method can be called
                // several times within that minute.
                if (DcSysModel.MyConfigTestBat.MustStartScheduledBatteryTestThisMinute == true)
                {
                    if (this.MyDcMode != Elements.SomeEnum.DCMode.FLOAT)
                    { 
                        // _cronManaged limits the refusal message and event to one per scheduled
                        // minute. Later calls in the same minute return without logging.
                        if (this._cronManaged != true)
						{
                            CompasGlobals.Debug.DebugStrings.AddString("Scheduled Battery Test cannot start: Not in Float");
                            MyDcSystem.AddEvent(new ElementEvent(0, CStrDcSys.ScheduledBatteryTestCanceled, CStrEquipments.Battery, CStrDcSys.BatteryTest, Elements.SomeEnum.SeverityType.None, Elements.SomeEnum.EventType.Information));
                            _cronManaged = true;
                        }
                        return;
                    }
                    // This refuses the test while too few minutes have passed since the last AC
                    // failure ended. For example, with 30 configured and 12.5 elapsed, the test
                    // does not start.
                    if (this.MinutesSinceLastAcFailEnd < (float)(MyDcSystem.DcSysModel.MyConfigTestBat.OnlyAfterNoACfailMinutes))
                    {
                        if (this._cronManaged != true)
                        {
                            CompasGlobals.Debug.DebugStrings.AddString("Scheduled Battery Test cannot start: Not in floating-mode for enough minutes");
                            MyDcSystem.AddEvent(new ElementEvent(0, CStrDcSys.ScheduledBatteryTestCanceled, CStrEquipments.Battery, CStrDcSys.BatteryTest, Elements.SomeEnum.SeverityType.None, Elements.SomeEnum.EventType.Information));
                            _cronManaged = true;
                        }
                        return;
                    }
                    MyDcSystem.AddEvent(new ElementEvent(0, CStrDcSys.ScheduledBatteryTestIsStarting, CStrEquipments.Battery, CStrDcSys.BatteryTest, Elements.SomeEnum.SeverityType.None, Elements.SomeEnum.EventType.Information));
                    CompasGlobals.Debug.DebugStrings.AddString("Scheduled Battery Test is starting");
                    this.CmdForceBattTest(ProxyDcSystemCar.BatTestOptions.BatAll);
                    // After the test starts, later calls in the same minute that reach a refusal
                    // branch stay silent.
                    _cronManaged = true;
                }
                else
                {
                    // Clearing the flag outside the scheduled minute re-arms the one-time messages
                    // for the next scheduled run.
                    _cronManaged = false;
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ManageLvd()
		{
            if (!ProxyOptions.McuManageBattery)
			{
                return;
            }
            // A disconnect needs a valid bus reading above 5 V and below the configured LVD
            // voltage, with no bus-sense failure alarm. Readings of 5 V or less never trigger it.
            bool lvdConditionForDisconnection = 
                        this.MyNodeMcuMaster.CoVbus.Valid &&
                        (this.MyDcOutput.Voltage > 5) &&
                        (this.MyDcOutput.Voltage < DcSysModel.MyConfigVbus.LvdDisconnectVoltage) &&
                        (Ea05BusVoltageSenseFailure.IsOn == false);
            bool rescueBranchCondition = false;
            // The rescue branch applies only to the MCU300Vdc model during a mains failure, and
            // only when _rescueBranchDisconnectionAllowed is set.
            if (McuModel == Models.PellaNors.MCU300Vdc && Ea06MainsFailure.IsOn && _rescueBranchDisconnectionAllowed)
            {
                rescueBranchCondition = true;
            }
            if (lvdConditionForDisconnection || rescueBranchCondition)
            {
                // Only the first call after the condition appears raises the event and saves data.
                // MustOpenLvd is set on a later call at the earliest.
                if (!this._lvdWillBeDisconnected)
                {
                    _lvdWillBeDisconnected = true; // Set control-bit to prevent multiple event: Will switch now
                    if (rescueBranchCondition)
					{
                        _lvdDisconnectTimer = null; // No time delay for rescue disconnection
                        MyDcSystem.AddEvent(new ElementEvent(0, CStrDcSys.RescueBranchDisconnectionAllowed, CStrGeneral.System, null, Elements.SomeEnum.SeverityType.Major, Elements.SomeEnum.EventType.Information));
                    } else
					{
                        // The delay is truncated to whole seconds. For example, 30 means the LVD
                        // opens on the first call after 30 s have passed.
                        _lvdDisconnectTimer = new Features.Time.WaitForTicks(new TimeSpan(0, 0, (int)DcSysModel.MyConfigVbus.LvdDisconnectDelaySeconds));
                        MyDcSystem.AddEvent(new ElementEvent(0, CStrDcSys.DCSystemDying, CStrGeneral.System, null, Elements.SomeEnum.SeverityType.Major, Elements.SomeEnum.EventType.Information));
                    }
                    // A running battery test is ended before the bus drops.
                    if (this.MyDcMode == Elements.SomeEnum.DCMode.BatteryTest) { this.CmdBackToFloat(); }

                    // Events and records are saved while power remains.
                    CompasGlobals.XmlGenerator.ForceEventsSaveSync(false); // Save Events.xml
                    CompasGlobals.XmlGenerator.SaveRecords("", false); // Save Records.xml
                }
                else
                {
                    // A null timer marks a rescue disconnection, so the LVD opens on the next call
                    // with no delay.
                    if (this._lvdDisconnectTimer == null)
                    {
                        MyBattery.MustOpenLvd = true;
                    }
                    else
                    {
                        // A configured delay of 0 opens the LVD on the next call even if the timer
                        // has not reported expiry.
                        if (this._lvdDisconnectTimer.TimeIsUp || (DcSysModel.MyConfigVbus.LvdDisconnectDelaySeconds == 0))
                        {
                            MyBattery.MustOpenLvd = true; // Set bit for battery equipment to see
                        }
                    }
                }
            }
            else
            {
                // Once neither condition holds, the state is fully reset. A later drop then raises
                // a new event and starts a new delay.
                _lvdWillBeDisconnected = false; // Reset control-bit to allow multiple event once again
                _lvdDisconnectTimer = null;
                MyBattery.MustOpenLvd = false; // Clear disconnection command
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SynchronizeMcuSlaveRelays()
		{
            // Slaves are synchronised only when the system runs with an MCU.
            if (!ProxyOptions.ModeWithMcu)
			{
                return;
            }

            uint requestedRelayVector;
            bool requestedCommandLvd;
            foreach (var mySlave in this.MyNodesMcuSlave)
            {
                // Each slave vector starts at zero. It does not include the system relay vector or
                // the pulse counters, so slaves receive only the four alarm bits.
                requestedRelayVector = 0;
                try
                {
                    // Each alarm has its own try block, so one failing evaluation clears only its
                    // own bit. Adding the distinct powers of two gives the same result as ORing
                    // them.
                    if (EvalDryAlarm1.GetBoolFromEval()) { requestedRelayVector += 1; }
                } catch (System.Exception exc) { CompasGlobals.Debug.DebugStringsExceptions.AddException(exc); }

                try
                {
                    if (EvalDryAlarm2.GetBoolFromEval()) { requestedRelayVector += 2; }
                }
                catch (System.Exception exc) { CompasGlobals.Debug.DebugStringsExceptions.AddException(exc); }

                try
                {
                    if (EvalDryAlarm3.GetBoolFromEval()) { requestedRelayVector += 4; }
                }
                catch (System.Exception exc) { CompasGlobals.Debug.DebugStringsExceptions.AddException(exc); }

                try
                {
                    if (EvalDryAlarm4.GetBoolFromEval()) { requestedRelayVector += 8; }
                }
                catch (System.Exception exc) { CompasGlobals.Debug.DebugStringsExceptions.AddException(exc); }

                Features.CanOpen.CanOpenNode.CheckAndUpdateIfNecessary(requestedRelayVector, mySlave.CoVectorRelays);

                try
                {
                    requestedCommandLvd = EvalCmd1.GetBoolFromEval();
                    // The LVD lock command is written only when EvalCmd1 differs from the slave's
                    // current MustOpenLvd, which avoids repeating the same command to an unchanged
                    // slave.
                    if (mySlave.MustOpenLvd != requestedCommandLvd)
                    {
                        mySlave.WriteLvdLockCommand(requestedCommandLvd, false, false);
                    }
                }
                catch (System.Exception exc){ CompasGlobals.Debug.DebugStringsExceptions.AddException(exc); }
            }
        }
    }
}
