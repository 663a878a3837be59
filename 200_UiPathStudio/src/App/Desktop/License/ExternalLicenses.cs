/*
 * Registers the Actipro WPF control license for the organization name through
 * ActiproLicenseManager.
 */
using ActiproSoftware.Products;

namespace UiPath.Studio.App.Desktop.License
{
    public static class ExternalLicenses
    {
        public static void Register()
        {
            const string organizationName = "UiPath";
            const string wpfLicense = "YOUR-ACTIPRO-WPF-LICENSE-KEY";

            ActiproLicenseManager.RegisterLicense(organizationName, wpfLicense);
        }
    }
}
