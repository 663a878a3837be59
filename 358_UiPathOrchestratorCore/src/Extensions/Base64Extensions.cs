using System;

namespace UiPath.Orchestrator.Core.Extensions
{
    public static class Base64Extensions
    {
        /// <summary>
        /// The bytes the Base64 text stands for; null when it is not Base64.
        /// </summary>
        public static byte[] SafeConvertFromBase64(this string value)
        {
            try
            {
                return Convert.FromBase64String(value);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentNullException)
            {
                return null;
            }
        }
    }
}
