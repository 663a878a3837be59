// Stand-in for the maker's UiPath.Platform.Logging.Abstractions package: marks a log argument as
// personal data, which the log then shows redacted, or as safe to log as it is; and the level
// calls on IUiPathLogger, handed to Microsoft.Extensions.Logging.
using System;
using Microsoft.Extensions.Logging;
using MsLoggerExtensions = Microsoft.Extensions.Logging.LoggerExtensions;

namespace UiPath.Platform.Logging.Abstractions
{
    public static class LoggerExtensions
    {
        public static void LogTrace(this IUiPathLogger logger, string message, params object[] args)
            => MsLoggerExtensions.LogTrace(logger, message, args);

        public static void LogDebug(this IUiPathLogger logger, string message, params object[] args)
            => MsLoggerExtensions.LogDebug(logger, message, args);

        public static void LogInformation(this IUiPathLogger logger, string message, params object[] args)
            => MsLoggerExtensions.LogInformation(logger, message, args);

        public static void LogWarning(this IUiPathLogger logger, string message, params object[] args)
            => MsLoggerExtensions.LogWarning(logger, message, args);

        public static void LogWarning(this IUiPathLogger logger, Exception exception, string message, params object[] args)
            => MsLoggerExtensions.LogWarning(logger, exception, message, args);

        public static void LogError(this IUiPathLogger logger, string message, params object[] args)
            => MsLoggerExtensions.LogError(logger, message, args);

        public static void LogError(this IUiPathLogger logger, Exception exception, string message, params object[] args)
            => MsLoggerExtensions.LogError(logger, exception, message, args);

        public static void LogCritical(this IUiPathLogger logger, string message, params object[] args)
            => MsLoggerExtensions.LogCritical(logger, message, args);

        public static void LogCritical(this IUiPathLogger logger, Exception exception, string message, params object[] args)
            => MsLoggerExtensions.LogCritical(logger, exception, message, args);

        public const string Redacted = "[PII]";

        public static object AsPii<T>(this T value) => new PiiValue(value == null);

        public static object AsNotPii<T>(this T value) => value;

        private sealed class PiiValue
        {
            private readonly bool _isNull;

            public PiiValue(bool isNull)
            {
                _isNull = isNull;
            }

            public override string ToString() => _isNull ? string.Empty : Redacted;
        }
    }
}
