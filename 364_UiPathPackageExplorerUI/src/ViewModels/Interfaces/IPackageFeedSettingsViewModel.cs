namespace UiPath.PackageExplorer.UI.ViewModels.Interfaces
{
    /// <summary>
    /// The feed settings page of the package explorer.
    /// </summary>
    public interface IPackageFeedSettingsViewModel
    {
    }
}
