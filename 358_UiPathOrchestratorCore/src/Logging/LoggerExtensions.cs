using System;
using Castle.Core.Logging;

namespace UiPath.Orchestrator.Core.Logging
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// Logs an exception as an error, with its message as the entry's text.
        /// </summary>
        public static void Error(this ILogger logger, Exception exception)
        {
            logger.Error(exception.Message, exception);
        }
    }
}
