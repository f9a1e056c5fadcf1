using System;
using System.Collections.Generic;

namespace SingletonLogger.Logger
{
    /// <summary>
    /// The application wide logger: every message is handed on to the registered observers
    /// </summary>
    public sealed class Log
    {
        /// <summary>
        /// Level of a log message
        /// </summary>
        public enum Level
        {
            Error,
            Verbose,
            Warning,
            SplashMessage
        }

        private static readonly Log m_instance = new Log();
        private readonly List<ILog> m_observers = new List<ILog>();
        private readonly object m_lock = new object();

        private Log()
        {
        }

        /// <summary>
        /// The one logger of the application
        /// </summary>
        public static Log Instance
        {
            get { return m_instance; }
        }

        /// <summary>
        /// Adds an observer that receives every following message
        /// </summary>
        public void RegisterObserver(ILog observer)
        {
            lock (m_lock)
            {
                if (!m_observers.Contains(observer))
                {
                    m_observers.Add(observer);
                }
            }
        }

        /// <summary>
        /// Removes an observer; it is deactivated and receives no more messages
        /// </summary>
        public void UnregisterObserver(ILog observer)
        {
            lock (m_lock)
            {
                if (m_observers.Remove(observer))
                {
                    observer.Deactivate();
                }
            }
        }

        /// <summary>
        /// Hands a message on to every observer
        /// </summary>
        public void LogMsg(string logMessage, Level level)
        {
            lock (m_lock)
            {
                foreach (ILog observer in m_observers)
                {
                    observer.LogMsg(logMessage, level);
                }
            }
        }

        /// <summary>
        /// Terminates every observer and removes them
        /// </summary>
        public void Terminate()
        {
            lock (m_lock)
            {
                foreach (ILog observer in m_observers)
                {
                    observer.Terminate();
                }
                m_observers.Clear();
            }
        }

        /// <summary>
        /// Shows the log file of the registered file logger
        /// </summary>
        public void ViewLog()
        {
            lock (m_lock)
            {
                foreach (ILog observer in m_observers)
                {
                    if (observer is FileLogger)
                    {
                        ((FileLogger)observer).ViewLog();
                    }
                }
            }
        }
    }
}
