/*
 * Extends the package service contract for process packages with usage deletion, argument
 * metadata, and ownership and permission checks.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Package;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Metadata;

namespace UiPath.Orchestrator.Application.Interfaces
{
    public interface IProcessPackagesService : IPackagesService<ProcessDto>
    {
        /// <summary>
        /// Deletes package usages.
        /// </summary>
        /// <param name="key">Package key</param>
        /// <param name="feedId">Feed identifier</param>
        Task DeletePackageUsagesAsync(string key, System.Nullable<System.Guid> feedId);

        /// <summary>
        /// Arguments are set and read by PackageKey, while usage deletion and ownership checks take
        /// a string key.
        /// </summary>
        Task SetArgumentsAsync(PackageKey key, ArgumentMetadata arguments);

        Task<ArgumentMetadata> GetArgumentsAsync(PackageKey key);

        Task ValidateOwnershipAsync(string processKey);

        Task AuthorizeAsync(System.Guid? feedId, string permissionName);
    }
}
