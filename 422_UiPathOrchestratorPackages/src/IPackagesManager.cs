using System;
using System.IO;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Packages
{
    /// <summary>
    /// The package jobs of one kind of feed (processes or libraries).
    /// </summary>
    public interface IPackagesManager
    {
        Task<PackageCollection> FindAllAsync(PackageQueryFilter filter, Guid? feedId);

        Task<PackageCollection> GetVersionsAsync(string packageId, Guid? feedId, int? take = null, int? skip = null);

        Task<IPackageFile> ExtractAsync(Stream stream);

        Task<PackageKey> GetLatestVersionAsync(PackageKey key, Guid? feedId);

        Task<Package> GetPackageAsync(PackageKey packageKey);

        Task<bool> ExistsAsync(PackageKey processKey, Guid? feedId = null);

        Task DeletePackageAsync(PackageKey packageKey, Guid? feedId);

        Task DownloadPackageAsync(PackageKey packageKey, Guid? feedId, Stream output);

        Task ValidateDownloadPackageAsync(PackageKey packageKey, Guid? feedId);

        Task<PackageKey> UploadPackageAsync(Stream input, Guid? feedId);

        Task<IFeed> GetFeedOrDefaultAsync(Guid? feedId = null);
    }

    public interface IProcessPackagesManager : IPackagesManager
    {
    }

    public interface ILibraryPackagesManager : IPackagesManager
    {
    }
}
