// Stand-in for the maker's UiPath.Platform.Logging.Abstractions package: the level methods that
// callers use on IUiPathLogger<T> without importing Microsoft.Extensions.Logging.
using Microsoft.Extensions.Logging;

namespace UiPath.Platform.Logging.Abstractions
{
    public static class UiPathLoggerExtensions
    {
        public static void LogDebug<T>(this IUiPathLogger<T> logger, string message, params object[] args)
            => LoggerExtensions.LogDebug(logger, message, args);
    }
}
