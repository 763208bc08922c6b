/*
 * Keeps the monitor's in-memory debug logs and builds text views of them. Each AddToList method
 * prefixes a line with the current time and pushes it into one fixed-size circular buffer under a
 * lock on that buffer. The matching GetText method copies the buffer under the same lock and joins
 * its lines outside the lock. Some buffers are also wrapped in named CircularDebug objects, so
 * lines written through those names end up in the same text as lines from the AddToList methods.
 * GetTextThreads shows loop timing counters read from the shared CompasGlobals.
 */
using System;
using System.Text;
using ZalmeMex.Can;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Helpers;

namespace ZalmeMex.Monitoring
{
    public class CompasDebug
    {
        /// <summary>
        /// Capacity of the general, exception and web log buffers; the CAN, regulation, battery and
        /// XML post buffers are built with 500.
        /// </summary>
        private const int Maxlength = 1000;
        readonly CircularArray<string> _debugStrings;
        readonly CircularArray<string> _debugStringsCanAll;
        readonly CircularArray<string> _debugStringsCan;
        readonly CircularArray<string> _debugStringsRegulation;
        readonly CircularArray<string> _debugStringsBattery;
        readonly CircularArray<string> _debugStringsExceptions;
        readonly CircularArray<string> _debugStringsWebLogHistory;
        readonly CircularArray<string> _debugXmlPost;
        /// <summary>
        /// Source of the thread list and the tick counters shown by GetTextThreads.
        /// </summary>
        readonly CompasGlobals _compasMonitoringGlobals;

        /// <summary>
        /// The same logs as the AddToList methods write, under the names the equipment proxies
        /// and devices write them by.
        /// </summary>
        public readonly CircularDebug DebugStrings;
        /// <summary>
        /// Wraps _debugStringsCan, so its lines show in GetTextDebugCAN together with those from
        /// AddToListDebugCAN.
        /// </summary>
        public readonly CircularDebug DebugStringsCan;
        public readonly CircularDebug DebugStringsRegulation;
        public readonly CircularDebug DebugStringsBattery;
        public readonly CircularDebug DebugStringsExceptions;
        /// <summary>
        /// Built from a name and a count instead of one of the arrays above, so no AddToList or
        /// GetText method in this class reads or writes it.
        /// </summary>
        public readonly CircularDebug DebugStringsEmail;
        /// <summary>
        /// The Lua scripts' restarts and faults (CompasLuaScripts).
        /// </summary>
        public readonly CircularDebug DebugLuaScripts;

        /// <summary>
        /// The buffers must be created before the CircularDebug wrappers below, which take them as
        /// arguments.
        /// </summary>
        public CompasDebug(CompasGlobals compasMonitoringGlobals)
        {
            _debugStrings = new CircularArray<string>(Maxlength);
            _debugStringsCanAll = new CircularArray<string>(500);
            _debugStringsCan = new CircularArray<string>(500);
            _debugStringsRegulation = new CircularArray<string>(500);
            _debugStringsBattery = new CircularArray<string>(500);
            _debugStringsExceptions = new CircularArray<string>(Maxlength);
            _debugStringsWebLogHistory = new CircularArray<string>(Maxlength);
            _debugXmlPost = new CircularArray<string>(500);
            _compasMonitoringGlobals = compasMonitoringGlobals;
            // The wrappers reuse the buffer instances, so both paths write to the same storage and
            // compete for the same lock.
            DebugStrings = new CircularDebug("Debug", _debugStrings);
            DebugStringsCan = new CircularDebug("CAN", _debugStringsCan);
            DebugStringsRegulation = new CircularDebug("Regulation", _debugStringsRegulation);
            DebugStringsBattery = new CircularDebug("Battery", _debugStringsBattery);
            DebugStringsExceptions = new CircularDebug("Exceptions", _debugStringsExceptions);
            DebugStringsEmail = new CircularDebug("Email", 200);
            DebugLuaScripts = new CircularDebug("Lua", 200);
        }

        #region fonctions ajouts de debugs
        /// <summary>
        /// Adds one line to the general log read by GetTextDebug. Any exception is swallowed, so
        /// logging never makes the caller fail; the line is simply lost instead.
        /// </summary>
        public void AddToListDebug(string astring)
        {
            try
            {
                // The lock is the buffer itself, which GetTextDebug also locks while copying, so a
                // copy never sees a push that is only half done.
                lock (_debugStrings)
                {
                    // The time is formatted with the shared culture and joined with " : ", so
                    // "Boot done" becomes "<time> : Boot done".
                    _debugStrings.Push(DateTime.Now.ToString(CompasStaticVars.TheCultureInfo) + " : " + astring);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a timestamped line to the regulation log read by GetTextDebugRegulation; it fails
        /// silently, like AddToListDebug.
        /// </summary>
        public void AddToListDebugRegulation(string astring)
        {
            try
            {
                lock (_debugStringsRegulation)
                {
                    _debugStringsRegulation.Push(DateTime.Now.ToString(CompasStaticVars.TheCultureInfo) + " : " + astring);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a timestamped line to the battery log read by GetTextDebugBattery; it fails
        /// silently.
        /// </summary>
        public void AddToListDebugBattery(string astring)
        {
            try
            {
                lock (_debugStringsBattery)
                {
                    _debugStringsBattery.Push(DateTime.Now.ToString(CompasStaticVars.TheCultureInfo) + " : " + astring);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Concatenation calls ex.ToString(), so the stored line holds the exception type, message
        /// and stack trace, not only the message; a null ex adds just the time and separator.
        /// </summary>
        public void AddToListExceptions(Exception ex)
        {
            try
            {
                lock (_debugStringsExceptions)
                {
                    _debugStringsExceptions.Push(DateTime.Now.ToString(CompasStaticVars.TheCultureInfo) + " : " + ex);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same exception log as the overload above, for text that is already formatted.
        /// </summary>
        public void AddToListExceptions(string ex)
        {
            try
            {
                lock (_debugStringsExceptions)
                {
                    _debugStringsExceptions.Push(DateTime.Now.ToString(CompasStaticVars.TheCultureInfo) + " : " + ex);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a timestamped line to the XML post log read by GetTextDebugPost.
        /// </summary>
        public void AddToListXmlPost(string ex)
        {
            try
            {
                lock (_debugXmlPost)
                {
                    _debugXmlPost.Push(DateTime.Now.ToString(CompasStaticVars.TheCultureInfo) + " : " + ex);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Adds a timestamped line to the web log history read by GetTextWeblog.
        /// </summary>
        public void AddToListWebLogHistory(string astring)
        {
            try
            {
                lock (_debugStringsWebLogHistory)
                {
                    _debugStringsWebLogHistory.Push(DateTime.Now.ToString(CompasStaticVars.TheCultureInfo) + " : " + astring);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the same buffer as DebugStringsCan, so both sources end up in GetTextDebugCAN in
        /// the order they were pushed.
        /// </summary>
        public void AddToListDebugCAN(string astring)
        {
            try
            {
                lock (_debugStringsCan)
                {
                    _debugStringsCan.Push(DateTime.Now.ToString(CompasStaticVars.TheCultureInfo) + " : " + astring);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Debug trames CAN tx/rx
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="bufInfo"></param>
        public void AddToListDebugCanAll(CanMsg msg, string bufInfo)
        {
            try
            {
                lock (_debugStringsCanAll)
                {
                }
            }
            catch
            {
            }
        }

        #endregion
        #region Affichages debug

        /// <summary>
        /// Builds a status report: the thread list first, then one block of current tick values and
        /// one block of their maximums, with the labels in the same order in both blocks.
        /// </summary>
        public StringBuilder GetTextThreads()
        {
            StringBuilder sb = new StringBuilder();
            _compasMonitoringGlobals.Threads.AppendToStringBuilder(sb);
            sb.Append("\r\n\r\n");
            // Labels are padded to one width so the values line up in a fixed-width font.
            sb.Append("loopTime:          " + _compasMonitoringGlobals.TickLoopThreadRedresh.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("AskCANOpenRefresh: " + _compasMonitoringGlobals.TickAskCANOpenRefresh.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("CheckNodes:        " + _compasMonitoringGlobals.TickCheckNodes.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("SlowRefresh:       " + _compasMonitoringGlobals.TickSlowRefresh.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("ShiftSeconds:      " + _compasMonitoringGlobals.TickRecordsLastShiftSeconds.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("ShiftMinutes:      " + _compasMonitoringGlobals.TickRecordsLastShiftMinutes.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("ShiftHours:        " + _compasMonitoringGlobals.TickRecordsLastShiftHours.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("ShiftDays:         " + _compasMonitoringGlobals.TickRecordsLastShiftDays.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("PostEvents:        " + _compasMonitoringGlobals.TickSendPostEvents.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            // Blank lines separate the current-value block from the maximum block that follows.
            sb.Append("\r\n\r\n");
            sb.Append("loopTime:          " + _compasMonitoringGlobals.TickLoopThreadRedreshMax.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("AskCANOpenRefresh: " + _compasMonitoringGlobals.TickAskCANOpenRefreshMax.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("CheckNodes:        " + _compasMonitoringGlobals.TickCheckNodesMax.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("SlowRefresh:       " + _compasMonitoringGlobals.TickSlowRefreshMax.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("ShiftSeconds:      " + _compasMonitoringGlobals.TickRecordsLastShiftSecondsMax.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("ShiftMinutes:      " + _compasMonitoringGlobals.TickRecordsLastShiftMinutesMax.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("ShiftHours:        " + _compasMonitoringGlobals.TickRecordsLastShiftHoursMax.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("ShiftDays:         " + _compasMonitoringGlobals.TickRecordsLastShiftDaysMax.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("PostEvents:        " + _compasMonitoringGlobals.TickSendPostEventsMax.ToString(CompasStaticVars.TheCultureInfo) + "\r\n");
            sb.Append("\r\n\r\n");
            return sb;
        }

        /// <summary>
        /// Returns the regulation log as CRLF-separated lines, or "Empty File" when nothing was
        /// stored.
        /// </summary>
        public StringBuilder GetTextDebugRegulation()
        {
            var sb = new StringBuilder();
            string[] values;

            // Only the copy is taken under the lock, so writers are blocked for the copy only and
            // not while the text is built.
            lock (_debugStringsRegulation)
            {
                values = _debugStringsRegulation.GetArrayCopy();
            }

            // A null copy is treated like an empty log and ends in the "Empty File" text.
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    // Null slots are skipped so unused places in the buffer add no blank lines.
                    if (values[i] != null)
                    {
                        sb.Append(values[i] + "\r\n");
                    }
                }
            }
            // Also reached when every slot is null, so callers always get non-empty text.
            if (sb.Length == 0)
            {
                sb.Append("Empty File");
            }
            return sb;
        }

        /// <summary>
        /// Same copy-then-format steps as GetTextDebugRegulation, for the battery log.
        /// </summary>
        public StringBuilder GetTextDebugBattery()
        {
            var sb = new StringBuilder();
            string[] values = null;

            lock (_debugStringsBattery)
            {
                values = _debugStringsBattery.GetArrayCopy();
            }
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] != null)
                    {
                        sb.Append(values[i] + "\r\n");
                    }
                }
            }
            if (sb.Length == 0)
            {
                sb.Append("Empty File");
            }
            return sb;
        }

        /// <summary>
        /// Same steps for the general log, which also holds lines written through DebugStrings.
        /// </summary>
        public StringBuilder GetTextDebug()
        {
            var sb = new StringBuilder();
            string[] values = null;

            lock (_debugStrings)
            {
                values = _debugStrings.GetArrayCopy();
            }
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] != null)
                    {
                        sb.Append(values[i] + "\r\n");
                    }
                }
            }
            if (sb.Length == 0)
            {
                sb.Append("Empty File");
            }
            return sb;
        }

        /// <summary>
        /// Same steps for the CAN frame buffer locked by AddToListDebugCanAll.
        /// </summary>
        public StringBuilder GetTextDebugCANAll()
        {
            var sb = new StringBuilder();
            string[] values = null;

            lock (_debugStringsCanAll)
            {
                values = _debugStringsCanAll.GetArrayCopy();
            }
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] != null)
                    {
                        sb.Append(values[i] + "\r\n");
                    }
                }
            }
            if (sb.Length == 0)
            {
                sb.Append("Empty File");
            }
            return sb;
        }

        /// <summary>
        /// Same steps for the CAN log, which holds lines from AddToListDebugCAN and
        /// DebugStringsCan.
        /// </summary>
        public StringBuilder GetTextDebugCAN()
        {
            var sb = new StringBuilder();
            string[] values = null;

            lock (_debugStringsCan)
            {
                values = _debugStringsCan.GetArrayCopy();
            }
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] != null)
                    {
                        sb.Append(values[i] + "\r\n");
                    }
                }
            }
            if (sb.Length == 0)
            {
                sb.Append("Empty File");
            }
            return sb;
        }

        /// <summary>
        /// Same steps for the XML post log.
        /// </summary>
        public StringBuilder GetTextDebugPost()
        {
            var sb = new StringBuilder();
            string[] values = null;

            lock (_debugXmlPost)
            {
                values = _debugXmlPost.GetArrayCopy();
            }
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] != null)
                    {
                        sb.Append(values[i] + "\r\n");
                    }
                }
            }
            if (sb.Length == 0)
            {
                sb.Append("Empty File");
            }
            return sb;
        }

        /// <summary>
        /// Same steps for the exception log, which holds both AddToListExceptions overloads and
        /// DebugStringsExceptions.
        /// </summary>
        public StringBuilder GetTextExceptions()
        {
            var sb = new StringBuilder();
            string[] values = null;

            lock (_debugStringsExceptions)
            {
                values = _debugStringsExceptions.GetArrayCopy();
            }
            if (values != null)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] != null)
                    {
                        sb.Append(values[i] + "\r\n");
                    }
                }
            }
            if (sb.Length == 0)
            {
                sb.Append("Empty File");
            }
            return sb;
        }

        /// <summary>
        /// Same steps for the web log history, except that the copy is used without a null check.
        /// </summary>
        public StringBuilder GetTextWeblog()
        {
            var sb = new StringBuilder();
            string[] values = null;

            lock (_debugStringsWebLogHistory)
            {
                values = _debugStringsWebLogHistory.GetArrayCopy();
            }
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i] != null)
                {
                    sb.Append(values[i] + "\r\n");
                }
            }
            if (sb.Length == 0)
            {
                sb.Append("Empty File");
            }
            return sb;
        }
        #endregion
    }
}
