using UiPath.PackageExplorer.UI.Services.Interfaces;

namespace UiPath.PackageExplorer.UI.Services
{
    public sealed class DisclaimerRegistryService : IDisclaimerRegistryService
    {
    }
}
