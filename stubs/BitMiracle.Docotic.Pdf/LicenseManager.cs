// Stand-in for the PDF library's licence manager. No licence key is accepted here: the licence never becomes
// valid, so callers go on with an unlicensed library.
namespace BitMiracle.Docotic
{
    public static class LicenseManager
    {
        public static bool HasValidLicense => false;

        public static void AddLicenseData(string licenseData)
        {
        }

        /// <summary>The same, with the licensee's name; the licence stays invalid.</summary>
        public static void AddLicenseData(string licenseData, string licensee)
        {
        }
    }
}
