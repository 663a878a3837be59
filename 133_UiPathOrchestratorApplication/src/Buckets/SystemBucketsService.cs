/*
 * Serves system bucket operations by passing the caller's BucketDescriptor to IBlobFileStorage and
 * mapping results to DTOs. It lists collections and files with paging and glob filters, issues
 * time-limited access URIs, and deletes blobs. Folder cleanup is deferred:
 * CleanupSystemBucketsFromFolderAsync resolves folder keys and enqueues one
 * SystemBucketFolderCleanupTaskHandler task per key.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Application.Dto.Blobs;
using UiPath.Orchestrator.Application.Interfaces.Buckets;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Enums;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.BackgroundTasks;
using UiPath.Orchestrator.Core.Model.Blobs;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Application.Buckets;

public class SystemBucketsService : UiPathAppServiceBase, ISystemBucketsService
{
    /// <summary>
    /// Root directory prefix, parsed once and shared by all calls; it can refer to DefaultDirectory
    /// because a const is fixed at compile time.
    /// </summary>
    private static BlobFilePath defaultBlobFilePath = BlobFilePath.ParseDirectory(DefaultDirectory);

    public const string DefaultDirectory = "/";
    private readonly IAbpSession _abpSession;
    private readonly IBlobFileStorage _blobFileStorage;
    private readonly IOrganizationUnitsRepository _orgUnitsRepo;
    private readonly AutoMapper.IMapper _mapper;
    private readonly IUiBackgroundTaskService<UiBackgroundTask> _backgroundTasksService;

    public SystemBucketsService(
        IAbpSession abpSession,
        IBlobFileStorage blobFileStorage,
        IOrganizationUnitsRepository orgUnitsRepo,
        AutoMapper.IMapper mapper,
        IUiBackgroundTaskService<UiBackgroundTask> backgroundTasksService)
    {
        _abpSession = abpSession;
        _blobFileStorage = blobFileStorage;
        _orgUnitsRepo = orgUnitsRepo;
        _mapper = mapper;
        _backgroundTasksService = backgroundTasksService;
    }

    /// <summary>
    /// Lists directories only, directly under the root, so each collection appears as one entry
    /// given by its full path.
    /// </summary>
    public async Task<string[]> GetCollections(int? top, int? skip, string collectionGlob,
        BucketDescriptor bucketDescriptor)
    {
        var collections = await _blobFileStorage.GetBlobFilesAsync(bucketDescriptor,
            new BlobListAllFilesArgs
            {
                Prefix = defaultBlobFilePath,
                BlobsQueryType = BlobsQueryType.DirectoryOnly,
                Top = top,
                Skip = skip,
                FileNameGlob = collectionGlob
            });

        return collections.Select(s => s.FullPath).ToArray();
    }

    /// <summary>
    /// A null, empty or "/" directory lists from the root; recursive switches from the current
    /// directory's files to all files below the prefix.
    /// </summary>
    public async Task<IEnumerable<BlobFileDto>> GetFilesInCollection(string directory, bool recursive, int? top, int? skip, string fileNameGlob, BucketDescriptor bucketDescriptor)
    {
        var files = await _blobFileStorage.GetBlobFilesAsync(bucketDescriptor, new BlobListAllFilesArgs
        {
            Prefix = GetBlobFilePathDirectory(directory),
            BlobsQueryType = recursive ? BlobsQueryType.AllFiles : BlobsQueryType.FilesInCurrentDirectory,
            Top = top,
            Skip = skip,
            FileNameGlob = fileNameGlob
        });

        return files.Select(s => _mapper.Map<BlobFileInfo, BlobFileDto>(s)).ToList();
    }

    /// <summary>
    /// The expiry is converted to minutes, so 30 yields a URI valid for thirty minutes; fileName is
    /// parsed as a file path, not a directory.
    /// </summary>
    public async Task<BlobFileAccessDto> GetFileUri(string fileName, BlobAccessMode type, int expiryInMinutes,
        string contentType, BucketDescriptor bucketDescriptor, Uri baseUri)
    {
        var sasUri = await _blobFileStorage.GetBlobFileAccessUriAsync(bucketDescriptor,
            BlobFilePath.Parse(fileName), type, contentType,
            TimeSpan.FromMinutes(expiryInMinutes), baseUri);
        return _mapper.Map<UiBlobFileAccessUri, BlobFileAccessDto>(sasUri);
    }

    public async Task CleanupSystemBucketsFromFolderAsync(IEnumerable<long> organizationUnitIds)
    {
        var tenantId = _abpSession.GetTenantId();
        var orgUnitsKey = new List<Guid>();
        // The soft-delete filter is disabled so folders already soft-deleted are still found; ids
        // with no row are skipped. An active unit of work is required through
        // UnitOfWorkManager.Current.
        using (UnitOfWorkManager.Current.DisableFilter("SoftDelete"))
        {
            orgUnitsKey = await _orgUnitsRepo.GetAll()
                .WhereInParameterized(ou => ou.Id, organizationUnitIds.ToList())
                .Select(ou => ou.Key)
                .ToListAsync();
        }

        // The tenant is taken from the session here and attached to each task, since the handler
        // later reads it from the task rather than a session.
        var bulkTaskParams = orgUnitsKey.Select(orgUnitKey => new BulkTaskParam
        {
            Arguments = orgUnitKey,
            Options = new BackgroundTaskOptions
            {
                Priority = BackgroundTaskPriority.LowestPriority
            }.WithTenant(tenantId)
        });

        await _backgroundTasksService.BulkEnqueueAsync<SystemBucketFolderCleanupTaskHandler>(bulkTaskParams);
    }

    public async Task CleanupBlobFilesAsync(BucketDescriptor bucket)
    {
        await _blobFileStorage.CleanupBlobFilesAsync(bucket);
    }

    public async Task DeleteBlobFileAsync(BucketDescriptor bucket, BlobFilePath blobFilePath)
    {
        await _blobFileStorage.DeleteBlobFileAsync(bucket, blobFilePath);
    }

    /// <summary>
    /// For "a/b" the result is that path parsed as a directory; for null, "" or "/" it is the
    /// shared root.
    /// </summary>
    private static BlobFilePath GetBlobFilePathDirectory(string directory)
    {
        var result = defaultBlobFilePath;

        if (!string.IsNullOrEmpty(directory) && directory != DefaultDirectory)
        {
            result = BlobFilePath.ParseDirectory(directory);
        }

        return result;
    }
}
