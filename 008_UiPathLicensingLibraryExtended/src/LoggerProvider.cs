/*
 * Keeps one static logger for the library; every assignment wraps the given logger in a
 * LoggerWrapper, so reads return the wrapper.
 */
using UiPath.Licensing.Library.Core;

namespace UiPath.Licensing.Library.Extended
{
    internal static class LoggerProvider
    {
        private static ILicenseLibraryLogger _loggerWrapper;

        public static ILicenseLibraryLogger Logger
        {
            get => _loggerWrapper;
            set => _loggerWrapper = new LoggerWrapper(value);
        }
    }
}
