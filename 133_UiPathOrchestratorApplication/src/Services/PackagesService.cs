/*
 * Generic base for package application services. It maps package manager results to TDto, checks
 * file names before upload, and parses key strings into PackageKey values for download and delete.
 * Bulk upload calls the virtual single-file upload for each file, so overrides of that method
 * apply to every batch item. Failures are recorded per file and do not stop the batch. Derived
 * services can attach package metadata to their DTOs through DecorateModelsWithMetadataAsync and
 * CopyPackageMetadata.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Package;
using UiPath.Orchestrator.Application.Extensions;
using UiPath.Orchestrator.Application.Helpers;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.Metadata;
using UiPath.Orchestrator.Packages.NuGet.Model.Filtering;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Application.Services
{
	public abstract class PackagesService<TDto> : UiPathAppServiceBase, IPackagesService<TDto> where TDto : PackageDto
    {
	    private const string PackageFileExtension = ".nupkg";

        protected IPackagesManager PackagesManager { get; }

        protected IPackageQueryFilterFactory QueryFilterFactory { get; }

        protected IPackageMetadataManager PackageMetadataManager { get; }

        protected PackagesService(IPackagesManager packagesManager, 
            IPackageQueryFilterFactory queryFilterFactory,
            IPackageMetadataManager packageMetadataManager)
        {
            PackagesManager = packagesManager;
            QueryFilterFactory = queryFilterFactory;
            PackageMetadataManager = packageMetadataManager;
        }
        public virtual async Task<QueryResult<TDto>> FindAllAsync(Guid? feedId, string searchTerm, IQueryOptions<TDto, string> queryOptions)
        {
			// The factory builds the filter from the query options' list and count queries.
			// TotalCount comes from the manager rather than the mapped page, so it can exceed the
			// number of DTOs returned.
			var filter = CreatePackageQueryFilter(queryOptions);
            var packages = await PackagesManager.FindAllAsync(filter, feedId);

            return QueryResult.Create(FormatDtos(packages), packages.TotalCount);
        }

        public virtual async Task<QueryResult<TDto>> GetPackageVersionsAsync(Guid? feedId, string processId, IQueryOptions<TDto, string> queryOptions)
        {
            // Top and Skip from the options page through the versions of a single package id.
            var packages = await PackagesManager.GetVersionsAsync(processId, feedId, queryOptions.Top, queryOptions.Skip);

            return QueryResult.Create(FormatDtos(packages), packages.TotalCount);
        }
        public virtual async Task<IEnumerable<TDto>> GetPackageVersionsAsync(string processId, Guid? feedId)
        {
            var packages = await PackagesManager.GetVersionsAsync(processId, feedId);

            return FormatDtos(packages);
        }

        public virtual Task<string> GetPackageNameAsync(string key)
		{
			var packageKey = PackageKey.Parse(key);
			// Example: a key whose parsed Id is Foo and Version is 1.0.2 gives Foo.1.0.2.nupkg.
			// The name is computed synchronously and wrapped in a completed task.
			return Task.FromResult($"{packageKey.Id}.{packageKey.Version}{PackageFileExtension}");
		}

		public virtual Task DownloadPackageAsync(Guid? feedId, string key, Stream output)
		{
			return PackagesManager.DownloadPackageAsync(PackageKey.Parse(key), feedId, output);
		}

		public virtual Task ValidateDownloadPackageAsync(Guid? feedId, string key)
		{
			return PackagesManager.ValidateDownloadPackageAsync(PackageKey.Parse(key), feedId);
		}

		public virtual async Task<PackageKey> UploadPackageAsync(Guid? feedId, string fileName, Stream fileStream)
		{
			ValidatePackageFileName(fileName);
			return await PackagesManager.UploadPackageAsync(fileStream, feedId);
		}

        public virtual async Task<IEnumerable<BulkItemDto<string>>> UploadPackagesAsync(Guid? feedId, IEnumerable<(string fileName, Stream fileStream)> files)
        {
			var packageResults = new List<BulkItemDto<string>>();
			foreach (var (fileName, stream) in files)
			{
				try
				{
					// Goes through the virtual single upload, so the extension check and any
					// override run for each file.
					var result = await UploadPackageAsync(feedId, fileName, stream);
					packageResults.Add(new BulkItemDto<string>
					{
						Key = fileName,
						Status = HttpStatusCode.OK,
						Body = JsonConvert.SerializeObject(result)
					});
				}
				catch (Exception ex)
				{
					// Any exception becomes an error body and status code for this file, and the
					// loop moves on. Results keep input order, keyed by file name.
					var (error, code) = UiApiExceptionHelper.GetExceptionDetails(ex, AbpSession);
					packageResults.Add(new BulkItemDto<string> { Key = fileName, Status = code, Body = JsonConvert.SerializeObject(error) });
				}
			}
			return packageResults;
		}

		public virtual async Task DeletePackageAsync(Guid? feedId, string key)
        {
            // A key with no colon is treated as a bare package id, and every version is deleted
            // one by one, so a failure partway leaves earlier versions deleted. A key with a colon
            // is parsed as one version.
            if (key.IndexOf(':') < 0)
            {
	            var versions = await PackagesManager.GetVersionsAsync(key, feedId);
	            foreach (var package in versions)
	            {
		            await PackagesManager.DeletePackageAsync(package.PackageKey, feedId);
	            }
            }
	        else
            {
		        await PackagesManager.DeletePackageAsync(PackageKey.Parse(key), feedId);
	        }
        }
        
        public void ValidatePackageFileName(string fileName)
        {
	        // The comparison ignores case, so X.NUPKG passes. A name with no extension, or a null
	        // name, does not match and throws.
	        if (!String.Equals(Path.GetExtension(fileName), PackageFileExtension, StringComparison.OrdinalIgnoreCase))
	        {
		        throw new BadRequestException(ErrorCode.PackageInvalidExtension,
			        LocalizableMessage.Create("OnlySomeExtensionsAllowed", PackageFileExtension));
	        }
        }
        protected async Task DecorateModelsWithMetadataAsync(IEnumerable<TDto> dtos, Guid? feedId, string[] include = null)
        {
	        var (dtosMap, packageMetadata) = await LoadPackageMetadataAsync(dtos, feedId, include);
            
	        // All DTOs that share a package key get the same metadata. Keys with no metadata entry
	        // are left untouched.
	        foreach (var map in dtosMap)
	        {
		        if (packageMetadata.TryGetValue(map.Key, out var metadata))
		        {
			        // Assigning into the array changes only the array's slots. The DTOs held by
			        // the lookup change only because CopyPackageMetadata modifies destinationDto
			        // in place, so overrides must do the same.
			        var items = map.ToArray();
			        for (int i = 0; i < items.Length; i++)
			        {
				        items[i] = CopyPackageMetadata(metadata, items[i], include);
			        }
		        }
	        }
        }

        /// <summary>
        /// The base copy sets only ProjectType and returns the same instance. Derived services can
        /// use include to decide which extra fields to copy.
        /// </summary>
        protected virtual TDto CopyPackageMetadata(UiPackageMetadata sourceMetadata, TDto destinationDto, string[] include)
        {
	        destinationDto.ProjectType = sourceMetadata.ProjectType;
	        return destinationDto;
        }

		private PackageQueryFilter CreatePackageQueryFilter<TEntity>(IQueryOptions<TEntity, string> options) where TEntity : PackageDto
		{
			return QueryFilterFactory.Create<TEntity>(options.GetPlainListQuery, options.GetPlainCountQuery);
		}

		/// <summary>
		/// Each package is mapped to TDto and then normalized. ToList materializes the result so
		/// mapping runs once.
		/// </summary>
		private List<TDto> FormatDtos(IEnumerable<Package> dtos) => dtos
            .Select(x => Mapper.Map<TDto>(x))
            .Select(x => x.Normalize())
			.ToList();
		
		private async Task<(ILookup<PackageKey, TDto> dtosMap, Dictionary<PackageKey, UiPackageMetadata> packageMetadata)> LoadPackageMetadataAsync(IEnumerable<TDto> dtos, Guid? feedId, string[] include = null)
        {
	        // Grouping by package key means several DTOs of the same package produce a single key
	        // in the metadata request.
	        var dtosMap = dtos.ToLookup(x => x.ToPackageKey());
	        var packageMetadata = await PackageMetadataManager.GetPackageMetadataAsync(feedId, dtosMap.Select(x => x.Key), include);
	        return (dtosMap, packageMetadata);
        }
    }
}
