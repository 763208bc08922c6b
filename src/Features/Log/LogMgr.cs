using System.Collections.Generic;
using System.Text;
using ZalmeMex.Features.Time;

namespace ZalmeMex.Features.Log
{
    /// <summary>
    /// The controller's logs by subject, each a CircularLog: the main log (Logger), exceptions,
    /// the API, the remote devices (LogRd), the regulation and the battery. A feature with a log of
    /// its own may register it, so that it joins the list of all logs (AppendListCirc).
    /// </summary>
    public class LogMgr
    {
        public readonly CircularLog Logger;
        public readonly CircularLog LogStringsExceptions;
        public readonly CircularLog LogApi;
        public readonly CircularLog LogRd;
        public readonly CircularLog LogStringsRegulation;
        public readonly CircularLog LogStringsBattery;

        private readonly List<CircularLog> _loggers = new List<CircularLog>();

        public LogMgr()
        {
            Logger = NewLogger("Main", 500);
            LogStringsExceptions = NewLogger("Exceptions", 200);
            LogApi = NewLogger("Api", 100);
            LogRd = NewLogger("Remote Devices", 100);
            LogStringsRegulation = NewLogger("Regulation", 100);
            LogStringsBattery = NewLogger("Battery", 100);
        }

        private CircularLog NewLogger(string name, int size)
        {
            var log = new CircularLog(name, size);
            RegisterLogger(log);
            return log;
        }

        public void RegisterLogger(CircularLog log)
        {
            lock (_loggers)
            {
                if (log != null && !_loggers.Contains(log))
                {
                    _loggers.Add(log);
                }
            }
        }

        /// <summary>
        /// Every registered log under its name, in the order they were registered. The entries
        /// keep the time they were written with (CircularLog stamps them), whatever the zone asked.
        /// </summary>
        public void AppendListCirc(StringBuilder strb, ETimeZone eTimeZone)
        {
            CircularLog[] loggers;
            lock (_loggers)
            {
                loggers = _loggers.ToArray();
            }
            foreach (CircularLog log in loggers)
            {
                strb.Append("### " + log.Name + " ###\r\n");
                var text = new StringBuilder();
                log.AppendTextDebug(text);
                strb.Append(text);
                strb.Append("\r\n\r\n");
            }
        }
    }
}
