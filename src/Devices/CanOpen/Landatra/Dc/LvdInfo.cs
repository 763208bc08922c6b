using System;
using System.Globalization;

namespace ZalmeMex.Devices.CanOpen.Landatra.Dc
{
    /// <summary>
    /// One relay output that drives the low voltage disconnector Id. A relay condition written as
    /// "LVD(id)", "LVD(id,type)" or "LVD(id,type,alarm)" hands the relay to the LVD: LinkableLvd
    /// sets MustBeInOpenState and EnabledFeedback, the relay reads them.
    /// </summary>
    public class LvdInfo
    {
        /// <summary>
        /// Std: the contact follows the LVD. LatchOpen and LatchClose: a latching LVD whose open
        /// or close coil is pulsed once per change; a LatchClose contact is driven inverted.
        /// </summary>
        public enum LvdType
        {
            Std,
            LatchOpen,
            LatchClose
        }

        public uint Id;
        public LvdType MyLvdType;
        /// <summary>
        /// Id of the alarm of the DC system that tells the LVD is really open; 0 when there is no
        /// such feedback and the wanted state stands for the real one.
        /// </summary>
        public uint AlarmIdForOpenFeedback;
        /// <summary>
        /// The open state of the LVD as last known: the feedback alarm, or the wanted state.
        /// </summary>
        public bool EnabledFeedback;
        /// <summary>
        /// Set each time MustBeInOpenState changes, cleared by the relay once it has sent its
        /// latch pulse.
        /// </summary>
        public bool MustBeEnabledHasChanged;

        private bool _mustBeInOpenState;

        public bool MustBeInOpenState
        {
            get { return _mustBeInOpenState; }
            set
            {
                if (_mustBeInOpenState != value)
                    MustBeEnabledHasChanged = true;
                _mustBeInOpenState = value;
            }
        }

        /// <summary>
        /// True while the LVD is open. With a feedback alarm EnabledFeedback is the real state;
        /// without it, it is the contact's wanted state, which a LatchClose contact holds inverted.
        /// </summary>
        public bool Alarm
        {
            get
            {
                if (AlarmIdForOpenFeedback == 0 && MyLvdType == LvdType.LatchClose)
                    return !EnabledFeedback;
                return EnabledFeedback;
            }
        }

        public LvdInfo(uint id, LvdType lvdType, uint alarmIdForOpenFeedback)
        {
            Id = id;
            MyLvdType = lvdType;
            AlarmIdForOpenFeedback = alarmIdForOpenFeedback;
        }

        /// <summary>
        /// The relay condition that gives this LvdInfo back through GetFromStringConfig.
        /// </summary>
        public string GetStringConfig()
        {
            return "LVD(" + Id.ToString(CultureInfo.InvariantCulture) + "," + MyLvdType + "," +
                   AlarmIdForOpenFeedback.ToString(CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>
        /// Reads "LVD(id)", "LVD(id,type)" or "LVD(id,type,alarm)"; type is Std, LatchOpen or
        /// LatchClose. Null when the text is not such a condition.
        /// </summary>
        public static LvdInfo GetFromStringConfig(string config)
        {
            if (config == null)
                return null;
            config = config.Trim();
            if (!config.StartsWith("LVD(", StringComparison.Ordinal) || !config.EndsWith(")", StringComparison.Ordinal))
                return null;
            string[] args = config.Substring(4, config.Length - 5).Split(',');
            if (args.Length > 3)
                return null;

            uint id;
            if (!uint.TryParse(args[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id) || id == 0)
                return null;
            LvdType lvdType = LvdType.Std;
            if (args.Length > 1 && !Enum.TryParse(args[1].Trim(), true, out lvdType))
                return null;
            if (!Enum.IsDefined(typeof(LvdType), lvdType))
                return null;
            uint alarmId = 0;
            if (args.Length > 2 && !uint.TryParse(args[2].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out alarmId))
                return null;
            return new LvdInfo(id, lvdType, alarmId);
        }
    }
}
