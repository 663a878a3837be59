// Stand-in for the licence registration of the commercial controls: the registered licensee and
// key are kept; nothing here checks them.
namespace ActiproSoftware.Products
{
    public static class ActiproLicenseManager
    {
        public static string Licensee { get; private set; }

        public static string LicenseKey { get; private set; }

        public static void RegisterLicense(string licensee, string licenseKey)
        {
            Licensee = licensee;
            LicenseKey = licenseKey;
        }
    }
}
