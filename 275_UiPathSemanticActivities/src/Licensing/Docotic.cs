/*
 * Registers the PDF library's license once per process. Init returns at once when a valid license
 * already exists. Otherwise it decrypts the license text with ResourceReader, passes it to
 * PdfLicenseManager, and throws LicenseException if the library still reports no valid license.
 */
using System.ComponentModel;
using UiPath.Semantic.Activities.Properties;
using LicenseManager = BitMiracle.Docotic.LicenseManager;

namespace UiPath.Semantic.Activities.Licensing
{
    internal static class Docotic
    {
        public static void Init()
        {
            if (PdfLicenseManager.HasValidLicense())
                return;

            PdfLicenseManager.InitializeLicense(ResourceReader.ReadString(FunctionalResources.Key));

            PdfLicenseManager.EnsureValidLicense();
        }
    }

    internal static class PdfLicenseManager
    {
        static readonly object s_lock = new object();
        static bool s_initialized = false;

        public static void InitializeLicense(string licenseData)
        {
            if (s_initialized)
                return;
            lock (s_lock)
            {
                // Rechecked under the lock so that a thread which waited for the lock does not add
                // the license data a second time.
                if (s_initialized)
                    return;

                LicenseManager.AddLicenseData(licenseData, "UiPath (uipath.com)");
                // Set before the validity check, so after a throw, later calls return early
                // without adding data again.
                s_initialized = true;

                if (!HasValidLicense())
                {
                    throw new LicenseException(typeof(LicenseManager), null, "Invalid license for the PDF component");
                }
            }
        }

        public static bool HasValidLicense()
        {
            return LicenseManager.HasValidLicense;
        }

        public static void EnsureValidLicense()
        {
            if (!HasValidLicense())
                throw new LicenseException(typeof(LicenseManager), null, "Invalid license for the PDF component");
        }
    }
}
