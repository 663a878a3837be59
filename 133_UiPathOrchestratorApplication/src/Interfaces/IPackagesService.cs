using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Abp.Application.Services;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Package;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.Application.Interfaces
{
    /// <summary>
    /// Package operations shared by package kinds; a null feedId denotes the default feed.
    /// </summary>
    public interface IPackagesService<TDto> : IApplicationService where TDto : PackageDto
    {
        /// <summary>
        /// Find all package types or versions for a specific package Id
        /// </summary>
        /// <param name="feedId">Id of the feed containing the package</param>
        /// <param name="searchTerm">Filter the list of packages by this term</param>
        /// <param name="queryOptions">OData query options</param>
        /// <returns>A paginated list of packages matching the specified search term</returns>
        Task<QueryResult<TDto>> FindAllAsync(Guid? feedId, string searchTerm, IQueryOptions<TDto, string> queryOptions);

        /// <summary>
        /// Gets all versions of a specific package
        /// </summary>
        /// <param name="feedId">Id of the feed containing the package</param>
        /// <param name="processId">Identifier of the package</param>
        /// <param name="queryOptions">OData query options</param>
        /// <returns>A list of the packages matching the query</returns>
        Task<QueryResult<TDto>> GetPackageVersionsAsync(Guid? feedId, string processId, IQueryOptions<TDto, string> queryOptions);

        /// <summary>
        /// Obtains the name of the package for specified key.
        /// </summary>
        /// <param name="key">Package key</param>
        /// <returns>the name of the package</returns>
        Task<string> GetPackageNameAsync(string key);

        /// <summary>
        /// Downloads a specific package from the active source.
        /// </summary>
        /// <param name="feedId">Id of the feed containing the package</param>
        /// <param name="key">Unique identifier and version of the package.</param>
        /// <param name="output">Stream to download the contents of the package to.</param>
        Task DownloadPackageAsync(Guid? feedId, string key, Stream output);

        /// <summary>
        /// Validates if a specific package can be downloaded
        /// </summary>
        /// <param name="feedId">Id of the feed containing the package</param>
        /// <param name="key">Unique identifier and version of the package.</param>
        Task ValidateDownloadPackageAsync(Guid? feedId, string key);

        /// <summary>
        /// Uploads the package to the specified feed
        /// </summary>
        /// <param name="feedId">Id of the feed where the package should be uploaded</param>
        /// <param name="fileName">The name of the .nupkg file</param>
        /// <param name="fileStream">A stream of the .nupkg contents</param>
        /// <returns>Key of uploaded package</returns>
        Task<PackageKey> UploadPackageAsync(Guid? feedId, string fileName, Stream fileStream);

        /// <summary>
        /// Uploads packages simultaneously to specified feed
        /// </summary>
        /// <param name="feedId">Id of the feed where the package should be uploaded</param>
        /// <param name="files">A list of tuples in the form (file name, file stream)</param>
        /// <returns>A list of per-package upload results</returns>
        Task<IEnumerable<BulkItemDto<string>>> UploadPackagesAsync(Guid? feedId, IEnumerable<(string fileName, Stream fileStream)> files);

        /// <summary>
        /// Deletes a specific package.
        /// </summary>
        /// <param name="feedId">Id of the feed containing the package</param>
        /// <param name="key">Unique identifier and version of the package.</param>
        Task DeletePackageAsync(Guid? feedId, string key);

        /// <summary>
        /// Checks if the package is a valid .nupkg file
        /// </summary>
        /// <param name="fileName">The name of the .nupkg file</param>
        void ValidatePackageFileName(string fileName);
    }
}
