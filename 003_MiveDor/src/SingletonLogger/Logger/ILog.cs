/*
 * Public logger contract for leveled messages, Terminate/Deactivate calls and status.
 */
using System;

namespace SingletonLogger.Logger
{
    public interface ILog
    {
        void LogMsg(String logMessage, Log.Level level);
        void Terminate();
        void Deactivate();
        bool p_Status { get; }
    }
}
