/*
 * Serves process packages on top of the generic package service, adding argument metadata, entry
 * points and an IsActive flag drawn from releases. Queries run through overridable internal hooks
 * that default to the base class, then decorate each returned ProcessDto with metadata; version
 * listings also get IsActive from the active release versions. When the session carries a robot
 * key, downloads are limited to that robot's processes. AuthorizeAsync checks global permissions
 * when there is no feed or the feed is the tenant default, and folder permissions on the feed
 * otherwise. Deleting a package first removes the release versions that use it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.AdministrativeService;
using UiPath.Orchestrator.Application.Dto.Package;
using UiPath.Orchestrator.Application.Extensions;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Services;
using UiPath.Orchestrator.Packages;
using UiPath.Orchestrator.Packages.EntryPoints;
using UiPath.Orchestrator.Packages.Metadata;
using UiPath.Orchestrator.Packages.NuGet.Model.Filtering;
using UiPath.Orchestrator.Resources;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Application.Services
{
    public class ProcessPackagesService : PackagesService<ProcessDto>, IProcessPackagesService
    {
        private readonly ReleasesManager _releasesManager;
        private readonly IPackageMetadataValidator _packageMetadataValidator;
        private readonly IFeedsManager _feedsManager;
        private readonly IPermissionChecker _permissionChecker;
        private readonly IFeedPermissionChecker _feedPermissionChecker;

        public ProcessPackagesService(
            IProcessPackagesManager packagesManager,
            IPackageQueryFilterFactory queryFilterFactory,
            ReleasesManager releasesManager,
            IPackageMetadataManager packageMetadataManager,
            IPackageMetadataValidator packageMetadataValidator,
            IFeedsManager feedsManager,
            IPermissionChecker permissionChecker,
            IFeedPermissionChecker feedPermissionChecker)
            : base(packagesManager, queryFilterFactory, packageMetadataManager)
        {
            _releasesManager = releasesManager;
            _packageMetadataValidator = packageMetadataValidator;
            _feedsManager = feedsManager;
            _permissionChecker = permissionChecker;
            _feedPermissionChecker = feedPermissionChecker;
        }

        /// <summary>
        /// Sealed, so subclasses change the query only through FindAllInternalAsync, and metadata
        /// decoration runs on whatever that returns.
        /// </summary>
        public sealed override async Task<QueryResult<ProcessDto>> FindAllAsync(Guid? feedId, string searchTerm, IQueryOptions<ProcessDto, string> queryOptions)
        {
            QueryResult<ProcessDto> result = await FindAllInternalAsync(feedId, searchTerm, queryOptions);
            await DecorateModelsWithMetadataAsync(result.Data, feedId);
            return result;
        }

        /// <summary>
        /// Passes the requested expand properties to the metadata step and, unlike FindAllAsync,
        /// also sets IsActive on each version.
        /// </summary>
        public sealed override async Task<QueryResult<ProcessDto>> GetPackageVersionsAsync(Guid? feedId, string processId, IQueryOptions<ProcessDto, string> queryOptions)
        {
            QueryResult<ProcessDto> result = await GetPackageVersionsInternalAsync(feedId, processId, queryOptions);
            await DecorateModelsWithMetadataAsync(result.Data, feedId, queryOptions?.GetExpandProperties());
            await DecorateModelsWithIsActiveAsync(result.Data, processId, feedId);
            return result;
        }

        public override async Task<IEnumerable<ProcessDto>> GetPackageVersionsAsync(string processId, Guid? feedId)
        {
            var dtos = await base.GetPackageVersionsAsync(processId, feedId);
            await DecorateModelsWithMetadataAsync(dtos, feedId);
            await DecorateModelsWithIsActiveAsync(dtos, processId, feedId);
            return dtos;
        }

        public override async Task DownloadPackageAsync(Guid? feedId, string key, Stream output)
        {
            // Ownership is checked before anything is written to output, so a rejected robot
            // receives no package bytes.
            await ValidateOwnershipAsync(key);
            await base.DownloadPackageAsync(feedId, key, output);
        }

        public async Task DeletePackageUsagesAsync(string key, Guid? feedId)
        {
            // A key with a colon names one id:version package and is deleted as is. Otherwise the
            // key is a process id and every version not flagged IsActive is deleted. For example,
            // key Proc with 1.0.0 active and 1.0.1 inactive deletes only Proc:1.0.1.
            if (key.Contains(":"))
            {
                await DeletePackageInternalAsync(key, feedId);
                return;
            }

            // Holds all versions with IsActive set; the inactive ones are picked in the next
            // statement.
            var nonActivePackageVersions = await GetPackageVersionsAsync(key, feedId);

            var tasks = nonActivePackageVersions.Where(x => !x.IsActive)
                .Select(x => key + ":" + x.Version.ToString())
                .Select(p => DeletePackageInternalAsync(p, feedId));


            // The query is lazy, so each deletion starts only when the loop reaches it, and
            // deletions run one after another.
            foreach (var task in tasks)
            {
                await task;
            }
        }

        public Task<ArgumentMetadata> GetArgumentsAsync(PackageKey key)
        {
            return PackageMetadataManager.GetArgumentsAsync(key);
        }

        public async Task SetArgumentsAsync(PackageKey key, ArgumentMetadata arguments)
        {
            // A missing package yields PackageNotFound before the arguments are validated;
            // existing arguments are then overwritten.
            bool exists = await PackagesManager.ExistsAsync(key);
            if (!exists)
            {
                throw new BadRequestException(ErrorCode.PackageNotFound, nameof(Resources.Server.Resource.PackageNotFound));
            }

            _packageMetadataValidator.ValidateArguments(arguments);

            await PackageMetadataManager.SetArgumentsAsync(key, arguments, overwrite: true);
        }

        public async Task ValidateOwnershipAsync(string processKey)
        {
            // We allow unattended robots to access only their own packages
            string robotKey = Session.RobotKey;
            PackageKey packageKey = PackageKey.Parse(processKey);
            // Sessions without a robot key pass; a robot passes only when a release links this
            // process id to it.
            if (!robotKey.IsNullOrEmpty() && !await _releasesManager.AnyWithProcessAndRobotAsync(packageKey.Id, robotKey))
            {
                throw new AuthorizationException(ErrorCode.NotAllowedToDownloadPackage, nameof(Resources.Server.Resource.NotAllowedToDownloadPackage));
            }
        }

        public async Task AuthorizeAsync(Guid? feedId, string permissionName)
        {
            // Without a feed, the global permission name is checked as given.
            if (feedId == null)
            {
                await AuthorizePermission(permissionName);
                return;
            }

            // An unknown feed gets the same error as a denied one.
            IFeed feed = await _feedsManager.GetFeedAsync(feedId.Value)
                     ?? throw new AuthorizationException(ErrorCode.FeedNotAccessibleToUser, nameof(Resources.Server.Resource.FeedNotAccessibleToUser));

            // Tenant default feed is authorized against global permissions
            if (feed.FeedInfo.IsDefaultProcessesFeed())
            {
                await AuthorizePermission(permissionName);
                return;
            }

            // Only the four global package permissions map to folder permissions, for example
            // Packages.View becomes FolderPackages.View; any other name throws ArgumentException.
            permissionName = permissionName switch
            {
                "Packages.Create" => "FolderPackages.Create",
                "Packages.Delete" => "FolderPackages.Delete",
                "Packages.Edit" => "FolderPackages.Edit",
                "Packages.View" => "FolderPackages.View",
                _ => throw new ArgumentException("Unsupported permission name " + permissionName)
            };

            if (!await _feedPermissionChecker.IsGrantedAsync(feed.FeedInfo, permissionName))
            {
                throw new AuthorizationException(ErrorCode.FeedNotAccessibleToUser, nameof(Resources.Server.Resource.FeedNotAccessibleToUser));
            }
        }


        protected override ProcessDto CopyPackageMetadata(UiPackageMetadata sourceMetadata, ProcessDto destinationDto, string[] include = null)
        {
            // Null becomes empty so the Any check below can run.
            include ??= Array.Empty<string>();
            
            destinationDto = base.CopyPackageMetadata(sourceMetadata, destinationDto, include);

            destinationDto.Arguments = sourceMetadata.ToArguments();
            destinationDto.SupportsMultipleEntryPoints = sourceMetadata.SupportsMultipleEntryPoints;
            destinationDto.RequiresUserInteraction = sourceMetadata.RequiresUserInteraction;

            // This is a substring match, so any include entry containing EntryPoints counts. Entry
            // points are mapped only when requested and present; otherwise they stay as the base
            // copy set them.
            bool isEntryPointsRequested = include.Any(x => x.Contains(nameof(ProcessDto.EntryPoints)));

            if (!isEntryPointsRequested || sourceMetadata.EntryPoints.IsNullOrEmpty())
            {
                return destinationDto;
            }

            var mappedEntryPoints = new List<EntryPointDto>();
            mappedEntryPoints.AddRange(sourceMetadata.EntryPoints.Select(p => Mapper.Map<UiPackageEntryPoint, EntryPointDto>(p)));
            destinationDto.EntryPoints = mappedEntryPoints;

            return destinationDto;
        }

        /// <summary>
        /// Calls base explicitly because the public FindAllAsync override routes here, so calling
        /// it would recurse.
        /// </summary>
        protected virtual Task<QueryResult<ProcessDto>> FindAllInternalAsync(Guid? feedId, string searchTerm, IQueryOptions<ProcessDto, string> queryOptions)
        {
            return base.FindAllAsync(feedId, searchTerm, queryOptions);
        }

        /// <summary>
        /// Same pattern as FindAllInternalAsync, for the paged version listing.
        /// </summary>
        protected virtual Task<QueryResult<ProcessDto>> GetPackageVersionsInternalAsync(Guid? feedId, string processId, IQueryOptions<ProcessDto, string> queryOptions)
        {
            return base.GetPackageVersionsAsync(feedId, processId, queryOptions);
        }

        /// <summary>
        /// Rewraps Abp's authorization failure as the application's FeedNotAccessibleToUser error,
        /// keeping the original message.
        /// </summary>
        private async Task AuthorizePermission(string permissionName)
        {
            try
            {
                await _permissionChecker.AuthorizeAsync(permissionName);
            }
            catch (AbpAuthorizationException ex)
            {
                throw new AuthorizationException(ErrorCode.FeedNotAccessibleToUser, ex.Message);
            }
        }

        private async Task DeletePackageInternalAsync(string key, Guid? feedId)
        {
            PackageKey packageKey = PackageKey.Parse(key);
            long? folderId = null;
            // With a feed, the folder is resolved for the current user, which requires a user id
            // on the session.
            if (feedId != null)
            {
                folderId = await _feedsManager.GetFolderIdByFeedAsync(feedId.Value, AbpSession.UserId.Value);
            }

            // Release versions using this package version are removed before the package itself.
            await _releasesManager.DeleteReleaseVersionsByProcessVersion(packageKey.Id, packageKey.Version, folderId);
            await DeletePackageAsync(feedId, packageKey.ToString());
        }

        private async Task DecorateModelsWithIsActiveAsync(IEnumerable<ProcessDto> dtos, string processId, Guid? feedId)
        {
            // Folder lookup mirrors DeletePackageInternalAsync, so active versions are read from
            // the feed's folder or, without a feed, with a null folder.
            long? folderId = feedId == null ? (long?)null : await _feedsManager.GetFolderIdByFeedAsync(feedId.Value, AbpSession.UserId.Value);
            List<string> packageVersions = await _releasesManager.GetActivePackageVersionsByPackageIdAsync(processId, folderId);

            // With no active versions only the latest test automation version is flagged active.
            if (packageVersions == null)
            {
                // A null result is treated as an empty list.
                packageVersions = new List<string>();
            }

            foreach (var item in dtos)
            {
                // && binds tighter than ||, so a version is active if it is the latest test
                // automation version or if its version string is in the active list. For example,
                // version 1.0 with the list [1.0] is active.
                item.IsActive = item.ProjectType.IsTestAutomation() && item.IsLatestVersion || packageVersions.Contains(item.Version);
            }
        }
    }
}
