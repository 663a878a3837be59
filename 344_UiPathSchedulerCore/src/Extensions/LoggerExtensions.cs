/*
 * Logs an exception through NLog at error or warning level, with a newline appended after the
 * message.
 */
using NLog;
using System;

namespace UiPath.Scheduler.Core.Extensions
{
    public static class LoggerExtensions
    {
        public static void Exception(this ILogger logger, Exception ex, string message)
        {
            logger.Error(ex, $"{message}{Environment.NewLine}");
        }

        public static void WarnException(this ILogger logger, Exception ex, string message)
        {
            logger.Warn(ex, $"{message}{Environment.NewLine}");
        }
    }
}
