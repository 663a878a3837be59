using System;

namespace UiPath.Studio.Shared.Utilities
{
    public static class UrlHelper
    {
        /// <summary>The address that relative help links are taken from; the host sets it.</summary>
        public static string HelpBaseUrl { get; set; }

        /// <summary>
        /// An absolute link as it is; a relative one under the help address when one is set, else as it is.
        /// </summary>
        public static string GetHelpUrl(string link)
        {
            if (Uri.TryCreate(link, UriKind.Absolute, out _) || string.IsNullOrEmpty(HelpBaseUrl))
            {
                return link;
            }

            return HelpBaseUrl.TrimEnd('/') + "/" + link.TrimStart('/');
        }
    }
}
