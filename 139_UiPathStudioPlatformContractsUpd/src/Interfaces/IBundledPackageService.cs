namespace UiPath.Studio.Platform.Contracts.Updater.Interfaces
{
    /// <summary>
    /// The platform packages shipped with the program, per target framework.
    /// </summary>
    public interface IBundledPackageService : IPackageInfoService
    {
    }
}
