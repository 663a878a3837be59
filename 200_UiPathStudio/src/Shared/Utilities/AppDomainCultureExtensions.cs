using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace UiPath.Studio.Shared.Utilities
{
    /// <summary>
    /// A domain's user interface language: the shell hands its own to the domains it creates.
    /// </summary>
    public static class AppDomainCultureExtensions
    {
        /// <summary>
        /// Sets the UI culture of the domain's threads (those to come and the calling one); a name that
        /// names no culture is traced and leaves the culture as it was.
        /// </summary>
        public static bool TrySetCulture(this AppDomain appDomain, string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
                return false;
            try
            {
                var culture = CultureInfo.GetCultureInfo(cultureName);
                CultureInfo.DefaultThreadCurrentUICulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
                return true;
            }
            catch (CultureNotFoundException e)
            {
                Trace.TraceWarning($"{appDomain?.FriendlyName}: no culture '{cultureName}': {e.Message}");
                return false;
            }
        }
    }
}
