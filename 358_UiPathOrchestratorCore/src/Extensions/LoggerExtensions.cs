using System;
using Abp.Logging;
using Castle.Core.Logging;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class LoggerExtensions
    {
        /// <summary>
        /// Logs the exception at error severity.
        /// </summary>
        public static void LogException(this ILogger logger, Exception exception) =>
            logger.LogException(LogSeverity.Error, exception);

        /// <summary>
        /// Logs the exception, with its message as the entry's text, at the given severity.
        /// </summary>
        public static void LogException(this ILogger logger, LogSeverity severity, Exception exception)
        {
            switch (severity)
            {
                case LogSeverity.Debug:
                    logger.Debug(exception.Message, exception);
                    break;
                case LogSeverity.Info:
                    logger.Info(exception.Message, exception);
                    break;
                case LogSeverity.Warn:
                    logger.Warn(exception.Message, exception);
                    break;
                case LogSeverity.Fatal:
                    logger.Fatal(exception.Message, exception);
                    break;
                default:
                    logger.Error(exception.Message, exception);
                    break;
            }
        }
    }
}
