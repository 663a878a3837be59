namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// Installs packages. Registered by the service registry; no caller in the sources uses a member of it.
    /// </summary>
    public interface IPackageInstaller
    {
    }
}
