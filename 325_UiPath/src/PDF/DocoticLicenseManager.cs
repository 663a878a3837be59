/*
 * Makes sure the PDF library is licensed. It returns at once if a valid license is already loaded.
 * Otherwise it decrypts the embedded license data, adds it, and traces an error if the license is
 * still invalid.
 */
using System.Diagnostics;
using BitMiracle.Docotic;
using UiPath.PDF.Properties;

namespace UiPath.PDF
{
    internal static class DocoticLicenseManager
    {
        public static void Init()
        {
            if (LicenseManager.HasValidLicense)
                return;
            LicenseManager.AddLicenseData(ResourceReader.ReadString(FunctionalResources.Key));
            if (!LicenseManager.HasValidLicense)
            {
                Trace.TraceError("Invalid license for PDF component");
            }
        }
    }
}
