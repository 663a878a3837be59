namespace UiPath.NuGet
{
    /// <summary>
    /// The NuGet configuration of this machine as it bears on the studio's packages.
    /// </summary>
    public interface ILocalNugetConfiguration
    {
        /// <summary>Whether packages must be signed to be used.</summary>
        bool IsPackageSigningEnforced();
    }
}
