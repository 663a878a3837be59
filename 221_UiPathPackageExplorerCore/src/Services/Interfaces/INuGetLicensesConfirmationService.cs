namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// Asks the user to accept the licences of packages.
    /// </summary>
    public interface INuGetLicensesConfirmationService
    {
        /// <summary>
        /// True when the user accepts; false or null when not.
        /// </summary>
        Task<bool?> ConfirmAsync(IEnumerable<IPackageInfo> packages);
    }
}
