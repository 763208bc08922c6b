/*
 * Keeps a named, fixed-size text log in memory: each added line is stamped with a time and pushed
 * into a CircularArray, so once capacity is reached the oldest lines are overwritten. Every writer
 * and reader locks the current ring, and the add methods swallow any exception so logging never
 * passes a failure back to its caller. AppendTextDebug copies the ring oldest-first into a
 * StringBuilder. SaveToUserFlash reuses that text to write a file, optionally from a background
 * thread after a delay.
 */
using ZalmeMex.Features.CanBus;
using ZalmeMex.Features.File;
using ZalmeMex.Features.Meta;
using ZalmeMex.Features.Strings;
using ZalmeMex.Features.Time;
using ZalmeMex.Monitoring;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;

namespace ZalmeMex.Features.Debug
{
    public class CircularDebug
    {
        /// <summary>
        /// Replaced as a whole by ChangeSize, and also used as the lock object for every access.
        /// </summary>
        CircularArray<string> _debugStrings;

        /// <summary>
        /// When false, the AddString overloads and AddStringWithMs return without recording
        /// anything; AddException ignores this flag.
        /// </summary>
        internal bool Enabled;

        /// <summary>
        /// Shown as the section title in combined dumps and used to build the saved file name.
        /// </summary>
        internal string Name;

        /// <summary>
        /// Set by the background save thread while it waits and writes, so SaveToUserFlashWithDelay
        /// starts no second save while it is true.
        /// </summary>
        bool _busySavingWithDelay;

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CircularDebug(string name, int size)
        {
            Enabled = true;
            
            _debugStrings = new CircularArray<string>(size);

            Name = name;
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeSize(int newSize)
        {
            lock (_debugStrings)
            {
                // Swaps in a new, empty ring of the requested size, so every line logged so far is
                // discarded.
                _debugStrings = new CircularArray<string> (newSize);
            }
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddString(string astring , bool updateDateTimeFirst )
        {
            // Refreshing first makes the stamp added below reflect the current time rather than
            // the last cached value.
            if (updateDateTimeFirst) { TimeMgr.RefreshCachedEnvironment(); }
            AddString(astring);
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddString(string astring)
        {
            if (Enabled == false) 
            {
                return;
            }

            try
            {
                lock (_debugStrings)
                {
                    // makes use of cached envt
                    _debugStrings.Push (TimeMgr.CachedNow.ToString(StringMgr.TheCultureInfo) + " : " + astring);
                }
            }
            catch
            {

            }
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStringWithMs(string astring)
        {
            if (Enabled == false)
            {
                return;
            }

            try
            {
                lock (_debugStrings)
                {
                    // Reads the clock directly instead of the cache, and formats it with
                    // milliseconds on a 12-hour clock followed by an AM/PM marker.
                    _debugStrings.Push(DateTime.Now.ToString("yyyy/MM/dd hh:mm:ss.fff tt") + " : " + astring);
                }
            }
            catch
            {

            }
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddString(CanMsg msg, string bufInfo)
        {
            if (Enabled == false) { return; }

            try
            {
                // Stamp, two spaces after the colon, then the buffer description and the message's
                // string form.
                lock (_debugStrings)
                {
                    // makes use of cached envt
                    _debugStrings.Push( TimeMgr.CachedNow.ToString(StringMgr.TheCultureInfo) +  " :  " + bufInfo + " " + msg);
                }
            }
            catch
            {

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddException(Exception ex)
        {
            // Unlike the other add methods, this does not check Enabled, so exceptions are
            // recorded even in a disabled log; the exception's full string form, stack trace
            // included, is stored.
            try
            {
                lock (_debugStrings)
                {
                    // makes use of cached envt
                    _debugStrings.Push(TimeMgr.CachedNow.ToString(StringMgr.TheCultureInfo) + " : " + ex);
                }
            }
            catch
            {

            }
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendTextDebug(StringBuilder text)
        {
            string[] debugStringsCopy;

            lock (_debugStrings)
            {
                // Only the copy is taken under the lock; the formatting below runs unlocked so
                // writers are not held up.
                debugStringsCopy = _debugStrings.GetArrayCopy();
            }
    
            if (debugStringsCopy != null)
            {
                for (int i = 0; i < debugStringsCopy.Length; i++)
                {
                    // Slots that have never been written stay null until the ring first wraps, and
                    // are skipped.
                    if (debugStringsCopy[i] != null)
                    {
                        text.Append(debugStringsCopy[i] + "\r\n");
                    }
                }
            }

            // Checks the whole builder, not just what this call appended, so when headers already
            // precede it nothing is added.
            if (text.Length == 0)
            {
                text.Append("Empty File");
            }
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SaveToUserFlashWithDelay(CompasGlobals compasGlobals, int delayS)
        {
            if (!_busySavingWithDelay) 
            {
                // The thread itself sets the busy flag, so this test only ignores requests that
                // arrive after that thread has started running.
                new Thread(() => DelayedSave(compasGlobals, delayS)).Start(); 
            }
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        void DelayedSave(CompasGlobals compasGlobals, int delayS)
        {
            _busySavingWithDelay = true;

            // delayS is in seconds; for example, 5 gives a 5000 ms sleep.
            Thread.Sleep(1000 * delayS);

            SaveToUserFlash(compasGlobals);
            _busySavingWithDelay = false;
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        void SaveToUserFlash(CompasGlobals compasGlobals)
        {
            try
            {
                StringBuilder strB = new StringBuilder();

                AppendTextDebug(strB);

                // The file name is built from the log name in lower case with spaces turned into
                // underscores, plus the cached time; for example "XML Post" becomes
                // "\xml_post_2024-01-31_03-04-05.txt".
                string xFile = compasGlobals.FileMgr.GetFullPathUser(@"\" + Name.Replace(" ", "_").ToLower() + "_" +
                                                                    TimeMgr.CachedNow.ToString("yyyy-MM-dd_HH-mm-ss") + ".txt");

                // StreamWriter with a path creates or overwrites the file; WriteLine adds one
                // final line break after the text.
                using (StreamWriter streamWriter = new StreamWriter(xFile))
                {
                    streamWriter.WriteLine(strB.ToString());
                }
            }
            catch (Exception ex)
            {
                // A failure to save is logged to the shared exceptions log rather than thrown.
                compasGlobals.Debug.DebugStringsExceptions.AddException(ex);
            }
        }

        // please keep the NoInlining to ease debugging
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetMemoryUsage()
        {
            int sum;

            lock (_debugStrings)
            {
                sum = 0;

                // Counts characters across all slots, not bytes; null slots add nothing.
                foreach (string text1 in _debugStrings.BaseArray)
                {
                    if (text1!=null) {sum += text1.Length;}
                }
            }
            return sum;
        }
    }
}
