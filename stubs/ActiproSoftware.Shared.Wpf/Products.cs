// Stand-in for the licence registration of the commercial controls: the registration is taken
// and nothing here keeps or checks it.
namespace ActiproSoftware.Products
{
    public static class ActiproLicenseManager
    {
        public static void RegisterLicense(string licensee, string licenseKey)
        {
        }
    }
}
