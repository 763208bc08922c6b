/*
 * A Queue<T> whose count, enqueue, dequeue and clear run under one lock object. Because these
 * members hide the base ones with new, a call made through a Queue<T> reference skips the lock.
 */
using System;
using System.Collections.Generic;

namespace ZalmeMex.Elements
{
	 using Object = System.Object;

	public class QueueSafe<T> : Queue<T>
	{
		protected readonly Object Locker;
		
		public QueueSafe(int size) : base(size)
		{
			Locker = new Object();
		}

		public new int Count
		{
			get
			{
				int count;
				lock (Locker)
				{
					count = base.Count;
				}
				return count;
			}
		}

		public new void Enqueue(T var)
		{
			lock (Locker)
			{
				base.Enqueue(var);
			}
		}

		/// <summary>
		/// Enqueue and trim are done under a single lock, dropping the oldest items. For example,
		/// with three items and a maxSize of 3, the new item makes four and the oldest is removed;
		/// a maxSize of 0 leaves the queue empty.
		/// </summary>
		public void EnqueueAndReduceTo(T var, int maxSize)
		{
			lock (Locker)
			{
				base.Enqueue(var);
				while (base.Count > maxSize)
					base.Dequeue();
			}
		}
		
		/// <summary>
		/// Like Queue&lt;T&gt;, this throws InvalidOperationException when the queue is empty.
		/// </summary>
		public new T Dequeue()
		{
			T ret;
			lock (Locker)
			{
				ret = base.Dequeue();
			}
			return ret;
		}

		public new void Clear()
		{
			lock (Locker)
			{
				base.Clear();
			}
		}
	}
}
