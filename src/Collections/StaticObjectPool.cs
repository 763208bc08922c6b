using System.Collections.Generic;


namespace ZalmeMex.Collections
{
    /// <summary>
    /// Shared pool of reusable objects, one stack per type - thread safe.
    /// An object handed back by Push is given out again by the next PopOrNew of its type, so the
    /// caller must set every field it reads after PopOrNew.
    /// </summary>
    public static class StaticObjectPool
    {
        /// <summary>
        /// Returns a pooled object of the type, or a new one when none is pooled.
        /// </summary>
        public static T PopOrNew<T>() where T : new()
        {
            Stack<T> stack = Pool<T>.Stack;
            lock (stack)
            {
                if (stack.Count > 0)
                {
                    return stack.Pop();
                }
            }
            return new T();
        }

        /// <summary>
        /// Hands an object back to the pool of its type.
        /// </summary>
        public static void Push<T>(T o)
        {
            Stack<T> stack = Pool<T>.Stack;
            lock (stack)
            {
                stack.Push(o);
            }
        }

        /// <summary>
        /// One stack per type.
        /// </summary>
        private static class Pool<T>
        {
            public static readonly Stack<T> Stack = new Stack<T>();
        }
    }
}
