using System;

namespace UiPath.IdentityServer.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// True for null, empty or white-space text.
        /// </summary>
        public static bool IsMissing(this string value) => string.IsNullOrWhiteSpace(value);

        /// <summary>
        /// True for an http or https address.
        /// </summary>
        public static bool IsHttp(this Uri uri)
            => uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps;
    }
}
