/*
 * Computes token expiry as local now plus the TokenExpiryInDays app setting, or 90 days when that
 * setting is absent or empty; "30" gives now plus 30 days. A non-numeric value makes
 * Convert.ToInt32 throw FormatException.
 */
using System;
using System.Configuration;

namespace UiPath.BrowserInvocation.Shared.Utilities
{
    /// <summary>
    /// ConfigUtility
    /// </summary>
    public static class ConfigUtility
    {
        /// <summary>
        /// GetTokenExpiryDate
        /// </summary>
        /// <returns></returns>
        public static DateTime GetTokenExpiryDate()
        {
            var tokenExpiryDays = ConfigurationManager.AppSettings["TokenExpiryInDays"];
            var numberOfDays = string.IsNullOrEmpty(tokenExpiryDays) ? 90 : Convert.ToInt32(tokenExpiryDays);

            return DateTime.Now.AddDays(numberOfDays);
        }
    }
}
