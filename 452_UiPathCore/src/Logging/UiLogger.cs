/*
 * A static facade that writes to a single NLog logger created for this class, so every message
 * carries this logger's name whatever the caller. Each method forwards a plain string at one
 * level, and critical maps to NLog's Fatal.
 */
using System.Diagnostics.CodeAnalysis;
using NLog;

namespace UiPath.Core.Logging
{
    [ExcludeFromCodeCoverage]
    public static class UiLogger
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public static void LogError(string message)
        {
            _logger.Error(message);
        }

        public static void LogInfo(string message)
        {
            _logger.Info(message);
        }

        public static void LogWarning(string message)
        {
            _logger.Warn(message);
        }

        public static void LogCritical(string message)
        {
            _logger.Fatal(message);
        }

        public static void LogTrace(string message)
        {
            _logger.Trace(message);
        }
    }
}
