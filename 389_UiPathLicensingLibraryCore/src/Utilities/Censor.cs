/*
 * Masks license codes for logging by keeping at most the first twelve characters and appending a
 * fixed mask.
 */
using System;

namespace UiPath.Licensing.Library.Core.Utilities
{
    public static class Censor
    {
        private const string Empty = "[empty]";

        /// <summary>
        /// "ABCDEFGHIJKLMNOP" becomes "ABCDEFGHIJKL-****-****". A shorter code is kept whole plus
        /// the mask, and null or empty gives "[empty]".
        /// </summary>
        public static string CensorLicenseCode(this string licenseCode)
        {
            return !string.IsNullOrEmpty(licenseCode)
                ? licenseCode[..Math.Min(12, licenseCode.Length)] + "-****-****"
                : Empty;
        }
    }
}
