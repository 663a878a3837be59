using System;
using System.Globalization;
using System.Threading;
using UiPath.Shared;

namespace UiPath.Studio.App.Activity
{
    /// <summary>Hands the host's UI culture on to a workflow domain.</summary>
    public static class AppDomainCultureExtensions
    {
        /// <summary>The name of the UI culture that the calling domain shows.</summary>
        public static string GetCulture(this AppDomain domain) => CultureInfo.CurrentUICulture.Name;

        /// <summary>
        /// Makes the named culture this domain's culture and UI culture (its threads to come and the
        /// calling one); an empty or unknown name changes nothing (false).
        /// </summary>
        public static bool TrySetCulture(this AppDomain domain, string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
            {
                return false;
            }

            try
            {
                var culture = CultureInfo.GetCultureInfo(cultureName);
                CultureInfo.DefaultThreadCurrentCulture = culture;
                CultureInfo.DefaultThreadCurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;
                return true;
            }
            catch (CultureNotFoundException e)
            {
                e.Trace($"Unknown culture {cultureName}");
                return false;
            }
        }
    }
}
