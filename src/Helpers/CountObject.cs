/*
 * Counts live instances for each runtime type: every constructor increments its type's counter
 * under a shared lock, and Dispose or the finalizer decrements it, so the summaries show how many
 * objects of each derived type are still outstanding.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ZalmeMex.Helpers
{
	public class CountObject: IDisposable
	{
		public class Cobj { public int Value; }
		private static readonly object Locker=new object();
		/// <summary>
		/// Keyed by GetType(), so each subclass gets its own counter and a query for a base type
		/// does not include derived instances.
		/// </summary>
		public static Dictionary<Type,Cobj> TypeCounts = new Dictionary<Type,Cobj>();

		/// <summary>
		/// Returns 0 for a type that was never constructed, and reads without taking the lock.
		/// </summary>
		public static int GetCount<T>() where T: CountObject {
			if (!TypeCounts.ContainsKey(typeof(T))) return 0;
			return TypeCounts[typeof(T)].Value;
		}

        private bool _disposed;

		public CountObject() {
			Increment();
		}

		private void Increment() {
			var tp = GetType();
            lock (Locker)
            {
                if (!TypeCounts.ContainsKey(tp))
                {
                    TypeCounts[tp] = new Cobj();
                }
                ++TypeCounts[tp].Value;
            }
		}

		private void Decrement() {
			var tp = GetType();
			lock (Locker) --TypeCounts[tp].Value;
		}

		/// <summary>
		/// Skips the decrement when Dispose has already run, so a disposed object is not counted
		/// off twice.
		/// </summary>
		~CountObject()
		{
			if (!_disposed)
				Decrement();
		}

		public void Dispose() {
			_disposed = true;
			Decrement();
		}

        /// <summary>
        /// As AppendSummary, where collect says whether the collection runs first; without it the
        /// counts still hold the unreachable objects that no finalizer has reached yet.
        /// </summary>
        public static void AppendSummary(StringBuilder strB, bool collect)
        {
            if (collect)
            {
                AppendSummary(strB);
                return;
            }
            lock (Locker)
            {
                foreach (Type type in TypeCounts.Keys)
                {
                    if ((object) type == null) continue;
                    strB.Append(type + " : " + TypeCounts[type].Value.ToString(CultureInfo.InvariantCulture) + "\r\n");
                }
            }
        }

        /// <summary>
        /// Forces a garbage collection first, then writes one "type : count" line for each type,
        /// formatted with the invariant culture and ended by CRLF.
        /// </summary>
        public static void AppendSummary(StringBuilder strB)
        {
            GC.Collect();
            lock (Locker)
            {
                var cnt = TypeCounts.Keys.GetEnumerator();
                while (cnt.MoveNext())
                {
                    if ((object) cnt.Current == null) continue;
                    strB.Append(cnt.Current + " : " + TypeCounts[cnt.Current].Value.ToString(CultureInfo.InvariantCulture) + "\r\n");
                }
            }
        }
	}
}
