/*
 * Owns the application's set of named in-memory logs, each a CircularDebug with its own fixed line
 * capacity, and exposes each one as a virtual text file through the content manager. The
 * constructor creates every log and lists most of them in _listCirc, which drives the combined
 * dump in AppendListCirc. RegisterContent binds each file name to a small handler that appends one
 * log's text to the request's StringBuilder, while debug_all.txt calls AppendListCirc. InitFeature
 * passes Logger to the platform interface and writes the first line to the general log.
 */
using ZalmeMex.Features.Content;
using ZalmeMex.Features.Feature;
using ZalmeMex.Features.Platform;
using ZalmeMex.Features.Time;
using ZalmeMex.Features.WebSrv;
using ZalmeMex.Monitoring;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;

namespace ZalmeMex.Features.Debug
{
    public class CompasDebug : CompasFeature, IGenerateContent
    {
        /// <summary>
        /// Logs included in debug_all.txt; DebugMqtt and DebugApi are never added, so they appear
        /// only in their own files.
        /// </summary>
        private List<CircularDebug> _listCirc;

        public readonly CircularDebug DebugStrings;
        public readonly CircularDebug DebugStringsCan;

        internal readonly CircularDebug DebugStringsRegulation;

        public readonly CircularDebug DebugStringsBattery;
        internal readonly CircularDebug DebugStringsExceptions;
        internal readonly CircularDebug DebugStringsWebLogHistory;
        internal readonly CircularDebug DebugAuthentication;
        internal readonly CircularDebug DebugStringsEmail;
        internal readonly CircularDebug DebugLuaScripts;
        internal readonly CircularDebug DebugXmlPost;
        internal readonly CircularDebug DebugMqtt;
        internal readonly CircularDebug DebugApi;
        internal readonly CircularDebug DebugStringsCanAll;  // no data until enabled
        internal readonly CircularDebug DebugRd;

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitFeature()
        {
            PlatformMgr.OsPlatformInterface.SetCircularDebug(Logger);
            // Passing true refreshes the cached time first, so this first line carries the current
            // stamp.
            DebugStrings.AddString("Starting Compas Application", true);
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CompasDebug(CompasGlobals compasMonitoringGlobals)
            : base(compasMonitoringGlobals, "Debug", null)
        {
            _listCirc = new List<CircularDebug>();

            // Create all debugs
            DebugStrings = new CircularDebug("General", 500);
            // The second argument is the number of lines each log keeps before the oldest is
            // overwritten.
            DebugStringsCan = new CircularDebug("Can", 200);
            DebugStringsRegulation = new CircularDebug("Regulation", 300);
            DebugStringsBattery = new CircularDebug("Battery", 300);
            DebugStringsExceptions = new CircularDebug("Exceptions", 250);
            DebugStringsWebLogHistory = new CircularDebug("WebLog", 500);
            DebugAuthentication = new CircularDebug("Authentication", 200);
            DebugStringsEmail = new CircularDebug("Email", 200);
            DebugLuaScripts = new CircularDebug("Scripting", 300);
            DebugXmlPost = new CircularDebug("XML Post", 300);
            DebugMqtt = new CircularDebug("MQTT", 300);
            DebugApi = new CircularDebug("API", 100);
            // Capacity 1 and disabled: AddString calls are dropped until Enabled is set, and even
            // then only the latest line is kept.
            DebugStringsCanAll = new CircularDebug("Can All", 1) {Enabled = false};
            DebugRd = new CircularDebug("Debug RD", 300) {Enabled = true};


            // Use list to get all debugs in generic code
            _listCirc.Add(DebugStrings);
            // List order is the order of sections in debug_all.txt, and it differs from the field
            // order above, with Authentication placed before WebLog.
            _listCirc.Add(DebugStringsCan);
            _listCirc.Add(DebugStringsRegulation);
            _listCirc.Add(DebugStringsBattery);
            _listCirc.Add(DebugStringsExceptions);
            _listCirc.Add(DebugAuthentication);
            _listCirc.Add(DebugStringsWebLogHistory);
            _listCirc.Add(DebugStringsEmail);
            _listCirc.Add(DebugLuaScripts);
            _listCirc.Add(DebugXmlPost);
            _listCirc.Add(DebugStringsCanAll);
            _listCirc.Add(DebugRd);
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendListCirc(StringBuilder strB)
        {
            // Locking the list makes concurrent combined dumps run one at a time; each log still
            // takes its own lock inside GetMemoryUsage and AppendTextDebug.
            lock(_listCirc)
            {
                int total = 0;
        
                foreach (CircularDebug d in _listCirc)
                {
                    strB.Append("###################################################\r\n");
                    strB.Append(d.Name + "\r\n");
                    // Length is in characters, summed over every stored line of that log.
                    int length = d.GetMemoryUsage();
                    total += length;
                    strB.Append("Total Length: " + length + "\r\n");
                    strB.Append("###################################################\r\n");

                    d.AppendTextDebug(strB);
                    strB.Append("\r\n\r\n\r\n");
                }

                strB.Append("\r\n");
                strB.Append("\r\n");

                // Integer division truncates; for example, a total of 5000 characters gives 4 in
                // the Ko figure.
                strB.Append("Total Length: " + total + "   = " + (total / 1024).ToString(CultureInfo.InvariantCulture) + "Ko\r\n");
                strB.Append("\r\n");

                strB.Append("###################################################\r\n");
            }
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RegisterContent()
        {
            // Exceptions use the simpler registration, whose handler takes only the builder; every
            // other file uses a handler that also receives the request info, which none of them
            // read.
            AddVirtualFileSimple("exceptions.txt", DebugExceptions);

            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("weblog.txt", DebugWebLog);

            // Combined file holding every section from _listCirc, each with its own size header.
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("debug_all.txt", DebugAll);
            
            
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("debug_mail.txt", DebugEmail);
            
            
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("debug.txt", DebugMain);

            
            
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("debug_regulation.txt", DebugRegulation);
            
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("debug_battery.txt", DebugBattery);
            
            
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("debug_can.txt", DebugCan);

            
            // Stays empty until DebugStringsCanAll is enabled, apart from any exceptions added to
            // it.
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("debug_can_all.txt", DebugCanAll);
            
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("debug_rd.txt", DebugRdText);
            
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("debug_post.txt", DebugPost);

            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("debug_mqtt.txt", debugMqtt);
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("debug_api.txt", DebugApiText);
            CompasGlobals.ContentMgr.AddVirtualFileStringBuilder("debug_auth.txt", DebugAuth);

        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugExceptions(StringBuilder strB)
        {
            DebugStringsExceptions.AppendTextDebug(strB);
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugWebLog(ref StringBuilder strB, RequestInfo info)
        {
            DebugStringsWebLogHistory.AppendTextDebug(strB);
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugAll(ref StringBuilder strB, RequestInfo info)
        {
            // The builder passed by reference is the same object AppendListCirc appends into.
            AppendListCirc(strB);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugEmail(ref StringBuilder strB, RequestInfo info)
        {
            DebugStringsEmail.AppendTextDebug(strB);
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugMain(ref StringBuilder strB, RequestInfo info)
        {
            DebugStrings.AppendTextDebug(strB);
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugRegulation(ref StringBuilder strB, RequestInfo info)
        {
            DebugStringsRegulation.AppendTextDebug(strB);
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugBattery(ref StringBuilder strB, RequestInfo info)
        {
            DebugStringsBattery.AppendTextDebug(strB);
        }


        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugCan(ref StringBuilder strB, RequestInfo info)
        {
            DebugStringsCan.AppendTextDebug(strB);
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugCanAll(ref StringBuilder strB, RequestInfo info)
        {
            // With capacity 1, this yields at most one line.
            DebugStringsCanAll.AppendTextDebug(strB);
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugRdText(ref StringBuilder strB, RequestInfo info)
        {
            DebugRd.AppendTextDebug(strB);
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugPost(ref StringBuilder strB, RequestInfo info)
        {
            // Serves debug_post.txt from the log named XML Post.
            DebugXmlPost.AppendTextDebug(strB);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void debugMqtt(ref StringBuilder strB, RequestInfo info)
        {
            // This lower-case name is the one registered for debug_mqtt.txt above, so renaming it
            // means changing that registration too.
            DebugMqtt.AppendTextDebug(strB);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugApiText(ref StringBuilder strB, RequestInfo info)
        {
            DebugApi.AppendTextDebug(strB);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DebugAuth(ref StringBuilder strB, RequestInfo info)
        {
            // Serves debug_auth.txt from the Authentication log, which also appears in the
            // combined dump.
            DebugAuthentication.AppendTextDebug(strB);
        }


    }

}
