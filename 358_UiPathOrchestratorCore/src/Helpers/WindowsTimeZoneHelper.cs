using System;

namespace UiPath.Orchestrator.Core.Helpers
{
    /// <summary>
    /// Time zone ids between the Windows and the IANA names.
    /// </summary>
    public static class WindowsTimeZoneHelper
    {
        /// <summary>
        /// The IANA id of a Windows time zone id; null when there is none or the id is unknown.
        /// </summary>
        public static string WindowsToIana(string windowsTimeZoneId)
        {
            if (string.IsNullOrEmpty(windowsTimeZoneId))
            {
                return null;
            }

            return TimeZoneInfo.TryConvertWindowsIdToIanaId(windowsTimeZoneId, out var ianaId) ? ianaId : null;
        }
    }
}
