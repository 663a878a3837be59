/*
 * Adds ILogger overloads that take only an exception and log it at Error, Fatal or Warn, using the
 * exception's message as the text.
 */
using System;
using Abp.Configuration.Startup;
using Castle.Core.Logging;

namespace UiPath.Core.Extensions
{
    public static class LoggerExtensions
    {
        public static void Error(this ILogger logger, Exception ex)
        {
            LogAction(ex, logger.Error);
        }

        public static void Fatal(this ILogger logger, Exception ex)
        {
            LogAction(ex, logger.Fatal);
        }

        public static void Warn(this ILogger logger, Exception ex)
        {
            LogAction(ex, logger.Warn);
        }

        private static void LogAction(Exception ex, Action<string, Exception> action)
        {
            // The message gets a trailing space and is passed together with the exception object,
            // so the logger receives both.
            action(ex.Message + " ", ex);
        }
    }
}
