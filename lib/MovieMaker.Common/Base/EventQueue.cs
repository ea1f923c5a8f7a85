using System;
using System.Threading;

namespace MovieMaker.Common.Base
{
    /// <summary>
    /// Debounce: each OnHandler keeps the latest (sender, arg) and restarts the delay. When the
    /// delay passes with no newer call, the handler runs once with that pair on a pool thread.
    /// Clear drops a pending call; it may be called from inside the handler.
    /// </summary>
    public class EventQueue
    {
        private readonly Action<object, object> m_handler;
        private readonly int m_delay;
        private readonly object m_lock = new object();
        private Timer m_timer;
        private object m_sender;
        private object m_arg;

        public EventQueue(Action<object, object> handler, int delay)
        {
            m_handler = handler;
            m_delay = delay;
        }

        public void OnHandler(object sender, object arg)
        {
            lock (m_lock)
            {
                m_sender = sender;
                m_arg = arg;
                m_timer?.Dispose();
                // The timer is its own callback state, so a tick of a replaced timer is ignored.
                m_timer = new Timer(OnTimer);
                m_timer.Change(m_delay, Timeout.Infinite);
            }
        }

        public void Clear()
        {
            lock (m_lock)
            {
                m_timer?.Dispose();
                m_timer = null;
                m_sender = null;
                m_arg = null;
            }
        }

        private void OnTimer(object state)
        {
            object sender;
            object arg;
            lock (m_lock)
            {
                if (m_timer == null || !ReferenceEquals(state, m_timer))
                {
                    return;
                }
                m_timer.Dispose();
                m_timer = null;
                sender = m_sender;
                arg = m_arg;
                m_sender = null;
                m_arg = null;
            }
            m_handler(sender, arg);
        }
    }
}
