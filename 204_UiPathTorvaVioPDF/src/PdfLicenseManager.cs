/*
 * Registers license data for the Docotic PDF library once, in the static constructor that runs
 * before any member is first used, and exposes whether the license is valid. The data comes from
 * ResourceReader decrypting the Key resource. An invalid license is only traced, so callers check
 * HasValidLicense themselves. EnsureValidLicense throws LicenseException only when asked to and
 * the license is invalid.
 */
using System.Diagnostics;
using BitMiracle.Docotic;
using LicenseException = System.ComponentModel.LicenseException;
using ResourcesPdf = UiPath.TorvaVio.PDF.Properties.Resources;

namespace UiPath.TorvaVio.PDF
{
    internal static class PdfLicenseManager
    {
        static PdfLicenseManager()
        {
            LicenseManager.AddLicenseData(ResourceReader.ReadString(ResourcesPdf.Key));
            if (!HasValidLicense())
            {
                Trace.TraceError("Invalid license for PDF component");
            }
        }

        public static bool HasValidLicense()
        {
            return LicenseManager.HasValidLicense;
        }

        public static void EnsureValidLicense(bool throwIfInvalid = false)
        {
            if (!LicenseManager.HasValidLicense && throwIfInvalid)
            {
                throw new LicenseException(typeof(LicenseManager), null, "Invalid or inexistent license for Docotic Pdf");
            }
        }
    }
}
