using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Packages.Metadata
{
    /// <summary>
    /// The stored metadata of package versions: arguments, project type and entry points.
    /// </summary>
    public interface IPackageMetadataManager
    {
        Task<IFeed> GetFeedOrDefaultAsync(Guid? feedId = null);

        Task<Dictionary<PackageKey, UiPackageMetadata>> GetPackageMetadataAsync(Guid? feedId, IEnumerable<PackageKey> keys, string[] include = null);

        Task<UiPackageMetadata> GetPackageMetadataAsync(Guid? feedId, PackageKey key);

        Task<ArgumentMetadata> GetArgumentsAsync(PackageKey key);

        Task SetArgumentsAsync(PackageKey key, ArgumentMetadata argumentsMetadata, bool overwrite);

        Task SetPackageMetadataAsync(Guid feedId, Package package, PackageProjectMetadata projectMetadata);

        Task<UiPackageMetadata> SaveAsync(UiPackageMetadata metadata);

        Task<ProjectType?> GetProjectTypeAsync(IFeed feed, string packageIdentifier);

        Task<IEnumerable<UiPackageMetadata>> GetAllVersionsAsync(IFeed feed, string packageIdentifier);
    }

    /// <summary>
    /// Checks a package's project metadata before it is stored.
    /// </summary>
    public interface IPackageMetadataValidator
    {
        void ValidateArguments(ArgumentMetadata metadata);

        void ValidatePackageProject(PackageProjectMetadata pkgPrjMetadata);

        Task EnsureSameProjectTypeAsync(Guid feedId, string packageIdentifier, ProjectType incomingProjectType);

        Task EnsureSameProjectTypeAsync(IFeed feed, string packageIdentifier, ProjectType incomingProjectType);

        Task EnsureCrossPackageEntryPointsUniquenessAsync(Guid feedId, string packageIdentifier, IEnumerable<PackageProjectEntryPoint> entryPoints);
    }

    public interface IPackageMetadataExtractor
    {
        /// <summary>
        /// The project metadata of an uploaded package; null when it has no project file.
        /// </summary>
        PackageProjectMetadata TryExtract(IPackageFile packageFile);
    }
}
