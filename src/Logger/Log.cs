/*
 * Passes warning messages to a log4net logger named after the Log class.
 */
using log4net;

namespace Obravel.Logger
{
    public static class Log
    {
        private static readonly ILog Logger = LogManager.GetLogger(typeof(Log));

        /// <summary>Logs a warning</summary>
        public static void w(string message)
        {
            Logger.Warn(message);
        }
    }
}
