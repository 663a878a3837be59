using System;
using System.Collections.Specialized;

namespace UiPath.BrowserInvocation.Shared.Utilities
{
    /// <summary>
    /// UriHelper
    /// </summary>
    public static class UriHelper
    {
        /// <summary>
        /// this extention method can be used to get origin from headers via Origin or Referer
        /// </summary>
        /// <param name="headers"></param>
        /// <returns>origin</returns>
        public static string GetOrigin(this NameValueCollection headers)
        {
            var origin = headers["Origin"];
            if (string.IsNullOrEmpty(origin) && !string.IsNullOrEmpty(headers["Referer"]))
            {
                try {
                    origin = new Uri(headers["Referer"]).GetLeftPart(UriPartial.Authority);
                } catch (Exception ex) {
                    Log.Error(typeof(UriHelper), ex, "Unable to parse origin from referer value");
                }
            }

            return origin;
        }
    }
}
