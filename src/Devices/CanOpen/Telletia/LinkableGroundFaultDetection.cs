/*
 * Publishes a ground fault monitor: the measured resistance and current to ground become data
 * elements, three configuration elements hold the enable switch and the two alarm limits, and one
 * major alarm polls IsInAlarm. IsInAlarm reads the live measurements and the configured limits
 * each time it runs, so a changed limit applies from the next evaluation on.
 */
using System;
using ZalmeMex.Collections;
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;

namespace ZalmeMex.Devices.CanOpen.Telletia
{
    public class LinkableGroundFaultDetection : LinkableCollectionWithDifferentStartId
    {
        #region Implementation

        readonly IEntryFloat _minimumResistancePointer; //Kohm
        readonly IEntryFloat _currentToGroundPointer; //mA
        /// <summary>
        /// Resistance limit compared with the kOhm measurement; it is an unsigned integer, while
        /// the measurement it is compared with is a float.
        /// </summary>
        readonly EntUintCfK _cfminimalResistorBeforeAlarm;
        readonly EntFloatKCf _cfMaximalGroundCurrentBeforeAlarm;
        readonly EntBoolCf _cfActivateGroundFaultDetection;

        public bool IsEnabled()
        {
            return _cfActivateGroundFaultDetection.Value;
        }

        /// <summary>
        /// True only while detection is enabled and either limit is reached, and both comparisons
        /// include the limit itself. The current is taken as an absolute value, so with a 5 mA
        /// limit a reading of -6 mA alarms just as +6 mA does. With a 20 kOhm limit, a reading of
        /// exactly 20 also alarms.
        /// </summary>
        private bool IsInAlarm()
        {
            return _cfActivateGroundFaultDetection.Value && ((Math.Abs(_currentToGroundPointer.Value) >= _cfMaximalGroundCurrentBeforeAlarm.Value)
                || (_minimumResistancePointer.Value <= _cfminimalResistorBeforeAlarm.Value));
        }

        protected override void InitWithoutIdShifts()
        {
            new ElementData(this, 0, CStrSensAct.ResistanceToGround, Group, Subgroup, Unit.KiloOhm, _minimumResistancePointer, RecordMode.DisabledByDefault, "Measurement of the resistance between ground and power alimentation. If this value is too low, there is probably an insulation problem or measurement system conflit. Check you installation.");
            new ElementData(this, 1, CStrSensAct.CurrentToGround, Group, Subgroup, Unit.MilliAmpere, _currentToGroundPointer, RecordMode.DisabledByDefault, "Measurement of the current between ground and power alimentation. If this value is too high, there is probably an insulation problem or measurement system conflit. Check you installation.");

            new ElementConfig(this, 0, CStrSensAct.GroundFaultDetectionEnabled, Unit.NoneBool, _cfActivateGroundFaultDetection, "Activate the ground fault detection system. Be carefull, ground current can kill.");
            new ElementConfig(this, 1, CStrSensAct.MinimalGroundResistanceBeforeAlarm, Unit.KiloOhm, _cfminimalResistorBeforeAlarm, "Minimal resistance between ground and power lines before having an alarm. Usually this value is 20 kOhms. Be carefull, ground current can kill.");
            new ElementConfig(this, 2, CStrSensAct.MaximalGroundCurrentBeforeAlarm, Unit.MilliAmpere, _cfMaximalGroundCurrentBeforeAlarm, "Maximal ground current measured in mA before having an alarm. Usually this value is 5 mA. Be carefull, ground current can kill.");

            ElementAlarm alarm = new ElementAlarm(this, 0, CStrSensAct.GroundFaultAlarm, Group, Subgroup, SomeEnum.SeverityType.Major, SomeFunctions.DefaultConvertSeverityTypeToLevel(SomeEnum.SeverityType.Major), IsInAlarm, "A gound fault has been detected. The insulation to the ground is not as good as expected by your configuration. This could be caused by a default of by another ground fault measurement device. Please check your wiring. Be carefull, ground current can kill.");
            // The alarm gets separate delays for being raised (60) and cleared (20), in the units
            // ElementAlarm uses.
            alarm.DelaySet = 60;
            alarm.DelayClear = 20;
        }
        #endregion
    }
}
