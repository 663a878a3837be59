namespace UiPath.PackageExplorer.UI.Services.Interfaces
{
    /// <summary>
    /// Remembers which disclaimers the user has already been shown.
    /// </summary>
    public interface IDisclaimerRegistryService
    {
    }
}
