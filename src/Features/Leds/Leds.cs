/*
 * Drives the front-panel status LEDs from the site's alarm severity. A scheduled function
 * refreshes the LEDs regularly. It picks either the site's own device severity or the overall
 * alarm severity, depending on the configured behaviour. It stores that value in ActualSeverity
 * and, unless a custom handler owns the LEDs, maps it to green, yellow and red states that it
 * pushes to the platform. The behaviour is exposed as a string configuration element through a
 * getter and setter pair that converts between the enum and display strings.
 */
using ZalmeMex.CStr;
using ZalmeMex.Elements;
using ZalmeMex.Entry;
using ZalmeMex.EquipmentBase;
using ZalmeMex.Equipments;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Scheduler;
using ZalmeMex.Features.WebSrv.RouteInfo;
using ZalmeMex.Monitoring;
using ZalmeMex.OsPlatform;

namespace ZalmeMex.Features.Leds
{
    public class Leds : Feature.CompasFeature
    {
        /// <summary>
        /// Error is only what parsing returns for unknown text. The setter refuses it, so
        /// TheLedBehaviour never becomes Error through that path.
        /// </summary>
        public enum LedBehaviour
        {
            Error,
            SiteOnly,
            Global
        }

        private readonly LedsConfig _ledsConfig;

        /// <summary>
        /// When true, the refresh still computes ActualSeverity but leaves the LED hardware alone,
        /// so other code can drive it.
        /// </summary>
        public bool LedsUpdateIsCustom;
        private ElementConfig _ledBehaviour;

        public override string FeatureDescription()
        {
            return "Manage the behavior of the front panel monitoring Leds";
        }

        public LedBehaviour TheLedBehaviour { get; private set; }

        public Leds(CompasGlobals compasGlobals)
            : base(compasGlobals, "Leds", null)
        {
            _ledsConfig = new LedsConfig();
            // Until the configuration is set, the LEDs reflect the highest severity across all
            // devices.
            TheLedBehaviour = LedBehaviour.Global;
        }

        protected override void InitFeature()
        {
            // The refresh is registered with a period argument of 1000 / 4, which is 250.
            CompasGlobals.ScheduledFunctions.RegisterScheduledFunction("Refresh Led And Status",
                SetLedAndStatus, (1000 / 4));
        }

        /// <summary>
        /// Error and any other value give the literal "ERROR", which LedBehaviourFromString does
        /// not accept.
        /// </summary>
        private static string LedBehaviourToString(LedBehaviour aBehaviour)
        {
            switch (aBehaviour)
            {
                case LedBehaviour.SiteOnly:
                {
                    return CStrSite.LedSiteAlarmOnly.Str;
                }
                case LedBehaviour.Global:
                {
                    return CStrSite.LedAllAlarm.Str;
                }
            }

            return "ERROR";
        }

        /// <summary>
        /// Uses exact, case-sensitive string equality against the same display strings that
        /// LedBehaviourToString returns, so the two round-trip.
        /// </summary>
        private static LedBehaviour LedBehaviourFromString(string str)
        {
            if (str == CStrSite.LedSiteAlarmOnly.Str)
            {
                return LedBehaviour.SiteOnly;
            }

            if (str == CStrSite.LedAllAlarm.Str)
            {
                return LedBehaviour.Global;
            }

            return LedBehaviour.Error;
        }

        /// <summary>
        /// Hands out a new delegate pair on each read, bound to this instance's getter and setter.
        /// </summary>
        public EntStringCfDelegates LedBehaviorDelegates
        {
            get
            {
                return new EntStringCfDelegates(MyGetLedBehaviour, MySetLedBehaviour);
            }
        }

        /// <summary>
        /// Updated on every refresh, even when LedsUpdateIsCustom is set, so a custom LED handler
        /// can read the current severity.
        /// </summary>
        public SomeEnum.SeverityType ActualSeverity { get; set; }

        private void SetLedAndStatus()
        {
            var site = CompasGlobals.Site;
            if (site == null)
            {
                return;
            }

            SomeEnum.SeverityType severity;
            switch (TheLedBehaviour)
            {
                case LedBehaviour.SiteOnly:
                    severity = site.MyDeviceSeverity;
                    break;
                case LedBehaviour.Global:
                    severity =
                        site.MyAlarmSeverityType;
                    break;
                // Error falls back to the global alarm severity, the same as Global.
                default:
                    severity =
                        site.MyAlarmSeverityType;
                    break;
            }
            ActualSeverity = severity;

            // if a specific app takes care of the leds, site is not in charge of it
            if (LedsUpdateIsCustom)
            {
                return;
            }

            // Green is lit only when the platform reports a green LED and the severity orders
            // below Minor in the enum.
            _ledsConfig.StatusGreenOn = PlatformMgr.OsPlatformInterface.PlatformFeatures.GreenLed &&
                                       severity < SomeEnum.SeverityType.Minor;
            // Major or Critical lights red only. Minor or Warning lights yellow only. Every other
            // severity turns both off.
            if (severity == SomeEnum.SeverityType.Major ||
                severity == SomeEnum.SeverityType.Critical)
            {
                _ledsConfig.MajorRedOn = true;
                _ledsConfig.MinorYellowOn = false;
            }
            else if (severity == SomeEnum.SeverityType.Minor ||
                     severity == SomeEnum.SeverityType.Warning)
            {
                _ledsConfig.MajorRedOn = false;
                _ledsConfig.MinorYellowOn = true;
            }
            else
            {
                _ledsConfig.MajorRedOn = false;
                _ledsConfig.MinorYellowOn = false;
            }

            PlatformMgr.OsPlatformInterface.SetLedsMajorMinorStatus(_ledsConfig);
        }

        /// <summary>
        /// Creates configuration element 240 on the given equipment only when a platform interface
        /// exists and reports LEDs. Otherwise _ledBehaviour stays null and no element is added. The
        /// list of choices comes from ArraysOfChoices.LedBehaviour.
        /// </summary>
        public void BindCf240(Equipment bindedEqu)
        {
            if (PlatformMgr.OsPlatformInterface != null && PlatformMgr.OsPlatformInterface.PlatformFeatures.Leds)
            {
                _ledBehaviour = new ElementConfig(bindedEqu, 240, CStrSite.LedBehaviour, CStrSite.Led, null, Unit.None,
                    LedBehaviorDelegates,
                    "You can control the behaviour of the controller front led. With Site Level Only, the led will reflect only the status of the Site without taking in account the state of Sensors and actuators or other. With global status, the led will show the highest level of severity found in all your devices")
                {
                    GetArrayOfChoices = ArraysOfChoices.LedBehaviour
                };
            }
        }

        private string MyGetLedBehaviour()
        {
            return LedBehaviourToString(TheLedBehaviour);
        }

        /// <summary>
        /// Unknown text returns BadArgument and keeps the previous behaviour. The new behaviour
        /// takes effect at the next scheduled refresh.
        /// </summary>
        private SomeEnum.SetValueCode MySetLedBehaviour(string value)
        {
            LedBehaviour tp = LedBehaviourFromString(value);
            if (tp == LedBehaviour.Error)
            {
                return SomeEnum.SetValueCode.BadArgument;
            }
            TheLedBehaviour = tp;
            return SomeEnum.SetValueCode.CommandExecuted;
        }
    }
}
