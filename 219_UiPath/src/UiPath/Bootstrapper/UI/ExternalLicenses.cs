/*
 * Registers a license with the Actipro controls by passing a fixed name and code to
 * ActiproLicenseManager.RegisterLicense.
 */
using ActiproSoftware.Products;

namespace UiPath.Bootstrapper.UI
{
    internal static class ExternalLicenses
    {
        internal static void RegisterActipro()
        {
            var name = "UiPath";
            var code = "YOUR-ACTIPRO-LICENSE-KEY";

            ActiproLicenseManager.RegisterLicense(name, code);
        }
    }
}
