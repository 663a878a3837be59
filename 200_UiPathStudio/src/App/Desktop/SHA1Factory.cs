using System.Security.Cryptography;

namespace UiPath.Studio.App.Desktop
{
    public static class SHA1Factory
    {
        /// <summary>
        /// Create a new instance of SHA1.
        /// The motive of this method is to enable us to enable/disable FIPS based settings in a single place.
        /// </summary>
        public static SHA1Cng GenerateSha1()
        {
            return new SHA1Cng();
        }
    }
}
