using System;
using System.Text;
using ZalmeMex.Helpers;
using ZalmeMex.Monitoring;

namespace ZalmeMex.Features.Log
{
    /// <summary>
    /// A named log kept in memory in a CircularArray of the given size: the newest entries push
    /// out the oldest. An entry is kept only when its level is at or under Level (the syslog
    /// order of LogEntryLevel, lower being more severe). Logging never throws into the caller.
    /// </summary>
    public class CircularLog
    {
        private readonly CircularArray<string> _entries;
        public readonly string Name;
        public LogEntryLevel Level = LogEntryLevel.Notice;

        public CircularLog(string name, int size)
        {
            Name = name;
            _entries = new CircularArray<string>(size);
        }

        public bool NeedLog(LogEntryLevel level)
        {
            return level != LogEntryLevel.Disabled && level <= Level;
        }

        /// <summary>
        /// True when the log keeps its debug entries: callers build their costly debug texts only
        /// then.
        /// </summary>
        public bool IsFullDebug
        {
            get { return NeedLog(LogEntryLevel.Debug); }
        }

        private void Add(LogEntryLevel level, string text)
        {
            if (!NeedLog(level))
            {
                return;
            }
            try
            {
                lock (_entries)
                {
                    _entries.Push(CompasStaticVars.CachedNow.ToString(CompasStaticVars.TheCultureInfo) + " : " + level + " : " + text);
                }
            }
            catch
            {
            }
        }

        public void Error(string text)
        {
            Add(LogEntryLevel.Err, text);
        }

        public void Exception(Exception e)
        {
            Add(LogEntryLevel.Err, e == null ? "" : e.ToString());
        }

        public void Warning(string text)
        {
            Add(LogEntryLevel.Warning, text);
        }

        public void Notice(string text)
        {
            Add(LogEntryLevel.Notice, text);
        }

        /// <summary>
        /// A notice stamped with the time to the millisecond.
        /// </summary>
        public void NoticeAccurate(string text)
        {
            Add(LogEntryLevel.Notice, DateTime.Now.ToString("HH:mm:ss.fff", CompasStaticVars.TheCultureInfo) + " " + text);
        }

        public void Info(string text)
        {
            Add(LogEntryLevel.Info, text);
        }

        public void Debug(string text)
        {
            Add(LogEntryLevel.Debug, text);
        }

        /// <summary>
        /// A CAN frame (CanMsg) with the buffer it went through, written with the frame's ToString.
        /// </summary>
        public void DebugCan(object msg, string bufInfo)
        {
            if (NeedLog(LogEntryLevel.Debug))
            {
                Add(LogEntryLevel.Debug, bufInfo + " " + msg);
            }
        }

        /// <summary>
        /// One line per entry, oldest first, or "Empty File" when the log holds none.
        /// </summary>
        public void AppendTextDebug(StringBuilder text)
        {
            string[] copy;
            lock (_entries)
            {
                copy = _entries.GetArrayCopy();
            }
            if (copy != null)
            {
                foreach (string entry in copy)
                {
                    if (entry != null)
                    {
                        text.Append(entry + "\r\n");
                    }
                }
            }
            if (text.Length == 0)
            {
                text.Append("Empty File");
            }
        }
    }
}
