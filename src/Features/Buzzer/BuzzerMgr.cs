/*
 * Drives a hardware buzzer from site alarm severity on a recurring schedule. InitFeature registers
 * UpdateBuzzer, which on every run picks a behaviour: a forced override first, else the configured
 * Major or Minor behaviour by severity, else None. ConfigBuzzer turns that behaviour into an
 * enabled flag and an on/off half-period, and UpdateBuzzer steps a counter through that period to
 * switch the platform buzzer. BindCf270To272 exposes the live state and the three settings as
 * equipment elements, only when the platform reports a buzzer.
 */
using System.Collections.Generic;
using ZalmeMex.Features.Feature;
using ZalmeMex.Monitoring;
using ZalmeMex.Features.Strings;
using ZalmeMex.CStr;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Elements;
using SeverityType = ZalmeMex.Elements.SomeEnum.SeverityType;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Entry;
using ZalmeMex.Features.Platform;


namespace ZalmeMex.Features.Buzzer
{
    public class BuzzerMgr : CompasFeature
    {
        public enum BuzzerBehaviour
        {
            None,
            Continuous,
            IntermittentSlow,
            IntermittentFast
        }

        /// <summary>
        /// When set, this overrides alarm-based selection on every UpdateBuzzer run until it is
        /// cleared back to null.
        /// </summary>
        private BuzzerBehaviour? forceBuzzer;
        public BuzzerBehaviour? ForceBuzzer
        {
            get { return forceBuzzer; }
            set { forceBuzzer = value; }
        }

        /// <summary>
        /// Counts UpdateBuzzer runs within one on/off cycle; it keeps its value while the buzzer is
        /// off.
        /// </summary>
        private int _counter100Ms;
        /// <summary>
        /// Number of extra runs the buzzer stays on before the off phase; 0 means no off phase.
        /// </summary>
        private int _period100Ms;
        private bool _enabled;

        /// <summary>
        /// Maps each behaviour to its display string, shared by the live state entry and both
        /// behaviour settings so they show the same texts.
        /// </summary>
        private static Dictionary<BuzzerBehaviour, IStrPtr> DicoBuzzeStates = new Dictionary<BuzzerBehaviour, IStrPtr>
                                                                                    {
                                                                                        { BuzzerBehaviour.None, CStrApi.None},
                                                                                        { BuzzerBehaviour.Continuous, CStrSite.Continuous},
                                                                                        { BuzzerBehaviour.IntermittentFast, CStrSite.IntermittentFast},
                                                                                        { BuzzerBehaviour.IntermittentSlow, CStrSite.IntermittentSlow}
                                                                                    };

        public override string FeatureDescription()
        {
            return "Manage the Buzzer if available on the hardware. Currently works with all Inview hardware";
        }

        private EntStringEnumCf<BuzzerBehaviour> _buzzerBehaviourMajor;
        private EntStringEnumCf<BuzzerBehaviour> _buzzerBehaviourMinor;

        public EntBoolCf EnableBuzzer;
        private EntStringEnum<BuzzerBehaviour> EntBuzzerState ;
        
        /// <summary>
        /// Everything starts at None and the buzzer starts disabled, so it stays silent until it is
        /// configured.
        /// </summary>
        public BuzzerMgr(CompasGlobals compasGlobals)
            : base(compasGlobals, "Buzzer")
        {
            EntBuzzerState = new EntStringEnum<BuzzerBehaviour>(BuzzerBehaviour.None, DicoBuzzeStates);

            _buzzerBehaviourMajor = new EntStringEnumCf<BuzzerBehaviour>(BuzzerBehaviour.None, DicoBuzzeStates, null);
            _buzzerBehaviourMinor = new EntStringEnumCf<BuzzerBehaviour>(BuzzerBehaviour.None, DicoBuzzeStates, null);

            EnableBuzzer = new EntBoolCf(false);
        }


        protected override void InitFeature()
        {
            // UpdateBuzzer is registered with an interval of 100 under the name "Refresh Buzzer".
            CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Refresh Buzzer", UpdateBuzzer, 100);
        }

        /// <summary>
        /// Reflects the behaviour chosen on the last update, not the EnableBuzzer setting, so this
        /// can be true while the buzzer is kept silent.
        /// </summary>
        public bool BuzzerIsActive()
        {
            return _enabled;
        }

        private void ConfigBuzzer(BuzzerBehaviour beh)
        {
            // Written on every update so the data element bound at 270 always shows the behaviour
            // in force.
            EntBuzzerState.Value = beh;

            switch (beh)
            {
                case BuzzerBehaviour.Continuous:
                    {
                        _enabled = true;
                        _period100Ms = 0;
                    } break;

                case BuzzerBehaviour.IntermittentFast:
                    {
                        _enabled = true;
                        _period100Ms = 4;
                    } break;

                case BuzzerBehaviour.IntermittentSlow:
                    {
                        _enabled = true;
                        _period100Ms = 10;
                    } break;

                case BuzzerBehaviour.None:
                    {
                        _enabled = false;
                        _period100Ms = 0;
                    } break;
            }
        }

        private void UpdateBuzzer()
        {
            var site = CompasGlobals.Site;
            if (site == null)
                return;

            SeverityType alarmSeverity;
            // SiteOnly uses the device's own unacknowledged severity; Global and any other LED
            // mode use the alarm severity.
            switch (CompasGlobals.Leds.TheLedBehaviour)
            {
                case ZalmeMex.Features.Leds.Leds.LedBehaviour.SiteOnly:
                    {
                        alarmSeverity = site.MyDeviceSeverityWithoutAcked;
                    }
                    break;

                case ZalmeMex.Features.Leds.Leds.LedBehaviour.Global:
                    {
                        alarmSeverity = site.MyAlarmSeverityTypeWithoutAcked;
                    }
                    break;

                default:
                    {
                        alarmSeverity = site.MyAlarmSeverityTypeWithoutAcked;
                    }
                    break;
            }

            // Precedence is forced behaviour, then Major or Critical, then Minor; any other
            // severity silences the buzzer.
            if (forceBuzzer != null)
            {
                ConfigBuzzer(ForceBuzzer.Value);
            }
            else
            if (alarmSeverity == SeverityType.Major || alarmSeverity == SeverityType.Critical)
            {
                ConfigBuzzer(_buzzerBehaviourMajor.Value);
            }
            else
            if (alarmSeverity == SeverityType.Minor)
            {
                ConfigBuzzer(_buzzerBehaviourMinor.Value);
            }
            else
            {
                ConfigBuzzer(BuzzerBehaviour.None);
            }


            // Both the chosen behaviour and the EnableBuzzer setting must allow sound. Example
            // with period 4: the counter runs 0 to 8, the buzzer is on for 0 to 4 and off for 5 to
            // 8, and at 9 it resets to 0. With period 0, the counter goes back to 0 on every other
            // run, so the buzzer stays on.
            if (_enabled && EnableBuzzer.Value)
            {
                // Also clamps a counter left over from a longer period when the behaviour switches
                // to a shorter one.
                if (_counter100Ms > 2 * _period100Ms)
                {
                    _counter100Ms = 0;
                }

                PlatformMgr.OsPlatformInterface.UpdateBuzzer((_counter100Ms <= _period100Ms));

                _counter100Ms++;
            }
            else
            {
                PlatformMgr.OsPlatformInterface.UpdateBuzzer(false);
            }
        }

        /// <summary>
        /// Registers nothing when there is no platform interface or the platform has no buzzer. The
        /// live state and the enable setting both use element number 270, and the Major and Minor
        /// behaviours use 271 and 272.
        /// </summary>
        public void BindCf270To272(Equipment bindedEqu)
        {
            if (PlatformMgr.OsPlatformInterface == null)
                return;

            if (PlatformMgr.OsPlatformInterface.PlatformFeatures.Buzzer)
            {
                new ElementData(bindedEqu, 270,
                    CStrGeneric.State,
                    CStrSite.Buzzer, null, Unit.NoneString, EntBuzzerState, RecordMode.DisabledByDefault, "The live state of the buzzer");

                new ElementConfig(bindedEqu, 270,
                       CStrGeneric.Enabled,
                       CStrSite.Buzzer, null, Unit.None, EnableBuzzer, "Enable / Disable Buzzer");

                new ElementConfig(bindedEqu, 271,
                       CStrSite.SoundNotificationForMajorAlarms,
                       CStrSite.Buzzer, null, Unit.None, _buzzerBehaviourMajor, "You can control the behaviour of the Buzzer.");

                new ElementConfig(bindedEqu, 272,
                       CStrSite.SoundNotificationForMinorAlarms,
                       CStrSite.Buzzer, null, Unit.None, _buzzerBehaviourMinor, "You can control the behaviour of the Buzzer.");
            }
        }
    }

}
