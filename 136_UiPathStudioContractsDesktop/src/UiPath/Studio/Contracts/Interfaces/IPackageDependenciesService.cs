namespace UiPath.Studio.Contracts.Interfaces
{
    /// <summary>
    /// The project's package dependencies, as the package explorer registers them.
    /// </summary>
    public interface IPackageDependenciesService
    {
    }
}
