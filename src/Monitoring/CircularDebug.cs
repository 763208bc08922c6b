/*
 * Keeps a timestamped text log in a CircularArray of the given size, or in a store shared with
 * another log. Each entry is prefixed with CompasStaticVars.CachedNow, so its time is only as
 * current as the last refresh of that cache; AddString with updateDateTimeFirst refreshes it
 * first. Writers and readers all lock on the array object itself, so logs built over a shared
 * store also share its lock.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using ZalmeMex.Can;
using ZalmeMex.Features.CanBus;
using ZalmeMex.Helpers;

namespace ZalmeMex.Monitoring
{
    public class CircularDebug
    {
        /// <summary>
        /// This array is also the lock object, so once ChangeSize replaces it, later calls lock a
        /// different object.
        /// </summary>
        private CircularArray<string> _debugStrings;
        internal bool Enabled;
        internal string Name;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CircularDebug(string name, int size)
        {
            Enabled = true;
            Name = "";
            _debugStrings = new CircularArray<string>(size);
            Name = name;
        }

        /// <summary>
        /// A log kept in a store that already exists (CompasDebug's own logs): entries added here
        /// and there end in the same array, under the same lock.
        /// </summary>
        public CircularDebug(string name, CircularArray<string> store)
        {
            Enabled = true;
            Name = name;
            _debugStrings = store;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ChangeSize(int newSize)
        {
            // Entries logged so far are dropped, and a log built on a shared store stops writing
            // into it.
            _debugStrings = new CircularArray<string>(newSize);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddString(string astring, bool updateDateTimeFirst)
        {
            if (updateDateTimeFirst)
                CompasStaticVars.RefreshCachedEnvironment();

            AddString(astring);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddString(string astring)
        {
            // A disabled log ignores AddString calls; AddException below does not check Enabled.
            if (!Enabled)
            {
                return;
            }
            // Failures while pushing are swallowed, so a failed log write does not throw into the
            // caller.
            try
            {
                lock (_debugStrings)
                {
                    _debugStrings.Push(CompasStaticVars.CachedNow.ToString(CompasStaticVars.TheCultureInfo) + " : " + astring);
                }
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddString(CanMsg msg, string bufInfo)
        {
            if (!Enabled)
                return;
            try
            {
                lock (_debugStrings)
                {
                    _debugStrings.Push(CompasStaticVars.CachedNow.ToString(CompasStaticVars.TheCultureInfo) + " :  " +
                        bufInfo + " " + msg.ToString());
                }
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddException(Exception ex)
        {
            try
            {
                lock (_debugStrings)
                {
                    _debugStrings.Push(CompasStaticVars.CachedNow.ToString(CompasStaticVars.TheCultureInfo) + " : " + ex);
                }
            }
            catch
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendTextDebug(StringBuilder text)
        {
            string[] arrTemp;
            lock (_debugStrings)
            {
                // Copies under the lock and formats outside it, so writers wait only for the copy.
                arrTemp = _debugStrings.GetArrayCopy();
            }
            if (arrTemp != null)
            {
                for (var i = 0; i < arrTemp.Length; i++)
                {
                    if (arrTemp[i] != null)
                        text.Append(arrTemp[i] + "\r\n");
                }
            }
            // Checks the whole builder, so a caller passing non-empty text gets no marker even
            // when the log is empty.
            if (text.Length == 0)
                text.Append("Empty File");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetMemoryUsage()
        {
            lock (_debugStrings)
            {
                var memory = 0;
                // Sums string lengths, which counts characters rather than bytes; empty slots are
                // skipped.
                foreach (var str in _debugStrings.BaseArray)
                    if (str != null)
                        memory += str.Length;
                return memory;
            }
        }
    }
}
