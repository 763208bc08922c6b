/*
 * Holds per-device CAN bus counters and the current bus state as entry objects, along with a
 * shared table that gives the display text for each can_state.
 */
using System.Collections.Generic;
using System.Linq;
using ZalmeMex.Entry;
using ZalmeMex.Features.Strings;

namespace ZalmeMex.Features.CanBus
{
    public class CanDeviceStats
    {
        /// <summary>
        /// Shared by every instance. can_state.Max is mapped to "Unknown", and it is also the state
        /// a new instance starts in.
        /// </summary>
        public static Dictionary<can_state, IStrPtr> DicoStates =
            new Dictionary<can_state, IStrPtr>
             {
                 {can_state.Max , InternalStr.New("Unknown")},
                 {can_state.ErrorActive , InternalStr.New("Active")},
                 {can_state.ErrorWarning , InternalStr.New("Warning")},
                 {can_state.ErrorPassive , InternalStr.New("Passive")},
                 {can_state.BusOff , InternalStr.New("BusOff")},
                 {can_state.Stopped , InternalStr.New("Stopped")},
                 {can_state.Sleeping , InternalStr.New("Sleeping")}};

        /// <summary>
        /// Every counter is created here, so code that reads ValueString, such as the channel's
        /// HTML status table, always finds an object. The state starts at can_state.Max, shown as
        /// Unknown, until the driver updates it.
        /// </summary>
        public CanDeviceStats()
        {
            BusError = new EntUInt();
            ErrorWarning = new EntUInt();
            ErrorPassive = new EntUInt();
            BusOff = new EntUInt();
            ArbitrationLost = new EntUInt();
            Restarts = new EntUInt();
            BusState = new EntStringEnum<can_state>(can_state.Max, DicoStates);
        }

        public EntUInt BusError;
        public EntUInt ErrorWarning;
        public EntUInt ErrorPassive;
        public EntUInt BusOff;
        public EntUInt ArbitrationLost;
        public EntUInt Restarts;
        public EntStringEnum<can_state> BusState;
    }
}
