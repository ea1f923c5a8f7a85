using System;

namespace MovieMaker.Common.Base
{
    /// <summary>
    /// One process-wide instance of T, created on first access (from any thread) through T's
    /// constructor, which may be private.
    /// </summary>
    public class SingletonBase<T> where T : class
    {
        private static readonly object s_lock = new object();
        private static volatile T s_instance;

        protected SingletonBase()
        {
        }

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    lock (s_lock)
                    {
                        if (s_instance == null)
                        {
                            s_instance = (T)Activator.CreateInstance(typeof(T), true);
                        }
                    }
                }
                return s_instance;
            }
        }
    }
}
