/*
 * Implements ILog with methods that do nothing, reports its name from ToString, and always returns
 * true from p_Status.
 */
namespace SingletonLogger.Logger
{
    class DebugLogger: ILog
    {
        public DebugLogger() 
        {
        }

        public void Terminate() { }

        /// <summary>
        /// Both the message and level are ignored, so nothing is recorded or written.
        /// </summary>
        public void LogMsg(string logMessage, Log.Level level) { }

        public void Deactivate() { }

        public override string ToString()
        {
            return "DebugLogger";
        }

        public bool p_Status
        {
            get { return true; }
        }
    }
}
