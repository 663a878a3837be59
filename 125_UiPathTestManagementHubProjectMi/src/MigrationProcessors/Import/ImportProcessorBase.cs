/*
 * Gives import processors shared support for migration steps that can resume on a retry. It keeps
 * a per-step progress log through the step-log service, maps old object identifiers to new ones,
 * and uploads files as project attachments. A derived processor sets the step name and calls
 * ShouldExecuteStepAsync, which loads or clears the log held in _migrationStepLog. It then calls
 * CreateMigrationStepLogAsync to create or restart that log, and UpdateMigrationStepLogAsync to
 * record the outcome. Identifier mappings are cached in memory per job and, on a cache miss, read
 * from the object migration log service, with each service call wrapped in Retry.IfThrowsAsync.
 */
using AutoMapper;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using System.IO;
using System.Linq;
using System.IO.Compression;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import
{
    /// <summary>
    /// TProcessor only types the logger and the utilities bundle. The mutable _migrationStepLog
    /// field means an instance tracks one step log at a time, so its step-log calls must run in
    /// sequence rather than concurrently.
    /// </summary>
    public abstract class ImportProcessorBase<TProcessor>
    {
        /// <summary>
        /// Every dependency below is read from this bundle on each access through expression-bodied
        /// properties, so the bundle itself is the single stored reference.
        /// </summary>
        protected readonly IProjectImportUtilities<TProcessor> _projectImportUtilities;
        /// <summary>
        /// Empty unless overridden. It is written as MigrationStep on created logs and used as the
        /// MigrationStep filter in GetMigrationStepLogAsync.
        /// </summary>
        protected virtual string _migrationStepName { get; } = string.Empty;

        /// <summary>
        /// Both values are minutes from configuration. With 30 sliding and 120 absolute, an entry
        /// is evicted after 30 idle minutes or 120 minutes after being set, whichever comes first.
        /// </summary>
        protected TimeSpan _slidingExpiration => TimeSpan.FromMinutes(_projectImportUtilities.ProjectMigrationConfiguration.CacheSlidingExpirationInMinutes);
        protected TimeSpan _absoluteExpiration => TimeSpan.FromMinutes(_projectImportUtilities.ProjectMigrationConfiguration.AbsoluteExpirationInMinutes);
        protected IMapper _mapper => _projectImportUtilities.Mapper;
        protected ILogger<TProcessor> _logger => _projectImportUtilities.Logger;
        protected IMemoryCache _memoryCache => _projectImportUtilities.MemoryCache;
        protected IServiceScopeFactory _serviceScopeFactory => _projectImportUtilities.ServiceScopeFactory;
        protected IProjectMigrationJobService _projectMigrationJobService => _projectImportUtilities.ProjectMigrationJobService;
        protected IProjectMigrationAttachmentService _projectMigrationAttachmentService => _projectImportUtilities.ProjectMigrationAttachmentService;
        protected IProjectMigrationStepLogService _projectMigrationStepLogService => _projectImportUtilities.ProjectMigrationStepLogService;
        protected IObjectMigrationLogService _objectMigrationLogService => _projectImportUtilities.ObjectMigrationLogService;
        protected ProjectMigrationConfiguration _projectMigrationConfiguration => _projectImportUtilities.ProjectMigrationConfiguration;

        /// <summary>
        /// Prefixing with the job id keeps the same old identifier from colliding across jobs, e.g.
        /// key "42" becomes "PMI-&lt;job guid&gt;-42".
        /// </summary>
        private string GetCacheKey(Guid migrationJobId, string key)
        {
            return $"PMI-{migrationJobId}-{key}";
        }

        /// <summary>
        /// The current step's log. It stays null until ShouldExecuteStepAsync loads it or
        /// CreateMigrationStepLogAsync creates it, and each successful update replaces it with the
        /// returned record.
        /// </summary>
        protected ProjectMigrationStepLogDto _migrationStepLog;

        protected ImportProcessorBase(IProjectImportUtilities<TProcessor> projectImportUtilities)
        {
            _projectImportUtilities = projectImportUtilities;
        }

        /// <summary>
        /// With no loaded log, it creates a new one in Started status carrying the entity type,
        /// folder and file name. With a loaded log (a retry that found an unfinished one), it
        /// re-marks that same record as Started instead of adding a duplicate.
        /// </summary>
        protected async Task CreateMigrationStepLogAsync(ProjectMigrationJobDto migrationJob, MigrationEntityType entityType = MigrationEntityType.None, string folder = "", string fileName = "")
        {
            if (_migrationStepLog == null)
            {
                var createCommand = new CreateProjectMigrationStepLog
                {
                    EntityType = entityType,
                    ProjectMigrationJobId = migrationJob.Id,
                    ProjectId = migrationJob.ProjectId,
                    MigrationStep = _migrationStepName,
                    Status = MigrationStatus.Started,
                    FileName = fileName,
                    Folder = folder
                };

                await Retry.IfThrowsAsync(async () =>
                {
                    var migrationStepLog = await _projectMigrationStepLogService.CreateAsync(createCommand);
                    _migrationStepLog = migrationStepLog;
                }, _logger);
            }
            else
            {
                // Only the id, job id and Started status are set here, so entity type, folder and
                // file name take effect only on creation.
                var updateCommand = new UpdateProjectMigrationStepLog
                {
                    ProjectMigrationJobId = migrationJob.Id,
                    Status = MigrationStatus.Started,
                    Id = _migrationStepLog.Id
                };

                await Retry.IfThrowsAsync(async () =>
                {
                    var migrationStepLog = await _projectMigrationStepLogService.UpdateAsync(updateCommand);
                    _migrationStepLog = migrationStepLog;
                }, _logger);
            }
        }

        /// <summary>
        /// Queries this step's logs for the job and project, optionally narrowed by entity type,
        /// folder and file name. It returns the first record of the requested page, or null when
        /// nothing matches. With the defaults top 1 and skip 0, at most one record is fetched.
        /// </summary>
        protected async Task<ProjectMigrationStepLogDto> GetMigrationStepLogAsync(ProjectMigrationJobDto migrationJob, 
            MigrationEntityType? entityType = null, string folder = "", string fileName = "", string orderBy = "", int top = 1, int skip = 0)
        {
            ProjectMigrationStepLogDto? migrationStepLog = null;
            var request = new ProjectMigrationStepLogRequestModel
            {
                MigrationStep = _migrationStepName,
                ProjectMigrationJobId = migrationJob.Id,
                ProjectId = migrationJob.ProjectId,
                EntityType = entityType,
                Folder = folder,
                FileName = fileName,
                OrderBy = orderBy,
                Top = top,
                Skip = skip
            };

            await Retry.IfThrowsAsync(async () =>
            {
                var migrationStepLogs = await _projectMigrationStepLogService.GetAsync(request);
                // The null-conditional chain turns a null response or null Data into a null result
                // instead of an exception.
                migrationStepLog = migrationStepLogs?.Data?.FirstOrDefault();
            }, _logger);

            return migrationStepLog;
        }

        /// <summary>
        /// On the first run (RetryCount 0), the step always runs, and any log left from an earlier
        /// call is cleared so CreateMigrationStepLogAsync creates a fresh one. On a retry, the
        /// matching log is loaded into _migrationStepLog, which the later create call then updates
        /// rather than duplicates.
        /// </summary>
        protected async Task<bool> ShouldExecuteStepAsync(ProjectMigrationJobDto migrationJob, MigrationEntityType entityType = MigrationEntityType.None, string folder = "", string fileName = "")
        {
            if(migrationJob.RetryCount == 0)
            {
                _migrationStepLog = null;
                return true;
            }

            _migrationStepLog = await GetMigrationStepLogAsync(migrationJob, entityType, folder, fileName, orderBy: "", top: 1, skip: 0);

            // A retry re-runs the step unless its log already reached Completed: with no log,
            // or a log still Started, Failed or in any other status, the step runs again.
            if (_migrationStepLog == null || MigrationStatus.Completed != _migrationStepLog.Status)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing when no log is loaded. Otherwise the whole current log is mapped into the
        /// command so its other fields go back unchanged. Because objectCount defaults to 0, a call
        /// that omits it overwrites any earlier count with 0.
        /// </summary>
        protected async Task UpdateMigrationStepLogAsync(MigrationStatus status, int objectCount = 0)
        {
            if (_migrationStepLog != null)
            {
                var updateCommand = _mapper.Map<UpdateProjectMigrationStepLog>(_migrationStepLog);
                updateCommand.Status = status;
                updateCommand.ObjectCount = objectCount;

                await Retry.IfThrowsAsync(async () =>
                {
                    var migrationStepLog = await _projectMigrationStepLogService.UpdateAsync(updateCommand);
                    _migrationStepLog = migrationStepLog;
                }, _logger);
            }
        }

        /// <summary>
        /// Each call replaces any existing entry for the key and restarts both expiration windows.
        /// </summary>
        protected void SetNewObjectIdInCache(ProjectMigrationJobDto migrationJob, string key, string value)
        {
            var cachekey = GetCacheKey(migrationJob.Id, key);

            _memoryCache.Set(cachekey, value, new MemoryCacheEntryOptions
            {
                SlidingExpiration = _slidingExpiration,
                AbsoluteExpirationRelativeToNow = _absoluteExpiration
            });
        }

        /// <summary>
        /// Guids are stored in string form, so GetNewObjectIdAsync reads them back as strings.
        /// </summary>
        protected void SetNewObjectIdInCache(ProjectMigrationJobDto migrationJob, string key, Guid value)
        {
            SetNewObjectIdInCache(migrationJob, key, value.ToString());
        }

        /// <summary>
        /// Checks the cache first. On a miss, it asks the object migration log for the first record
        /// with this old identifier in the job, project and entity type, then caches the new
        /// identifier it finds. It returns an empty string when neither source has a mapping.
        /// </summary>
        protected async Task<string> GetNewObjectIdAsync(ProjectMigrationJobDto migrationJob, string key, MigrationEntityType entityType)
        {
            var newObjectId = string.Empty;
            var cachekey = GetCacheKey(migrationJob.Id, key);

            // On a miss, TryGetValue sets the out value to null, replacing the empty-string
            // initial value, which is why the return uses ?? string.Empty.
            var doesExist = _memoryCache.TryGetValue(cachekey, out newObjectId);

            if (!doesExist)
            {
                var request = new ObjectMigrationLogRequestModel
                {
                    OldObjectIdentifier = key,
                    ProjectId = migrationJob.ProjectId,
                    ProjectMigrationJobId = migrationJob.Id,
                    EntityType = entityType,
                    OrderBy = string.Empty,
                    Top = 1,
                    Skip = 0
                };

                PagingModelDto<ObjectMigrationLogDto>? objMigrationLogs = null;
                await Retry.IfThrowsAsync(async () =>
                {
                    objMigrationLogs = await _objectMigrationLogService.GetAsync(request);
                }, _logger);

                // A null response or null Data counts as no match, so nothing is cached and the
                // lookup is repeated on the next call.
                if (objMigrationLogs?.Data?.Any() ?? false)
                {
                    newObjectId = objMigrationLogs.Data.First().NewObjectIdentifier;
                    SetNewObjectIdInCache(migrationJob, key, newObjectId);
                }
            }

            // For example, with a cache miss and no stored log, newObjectId is null here and the
            // caller receives "".
            return newObjectId ?? string.Empty;
        }

        /// <summary>
        /// Converts an object type to its migration entity type. Any ObjectType value not listed
        /// falls through and yields None.
        /// </summary>
        protected MigrationEntityType GetEntityType(ObjectType objectType)
        {
            var entityType = MigrationEntityType.None;

            switch (objectType)
            {
                case ObjectType.TestCase:
                    entityType = MigrationEntityType.TestCase;
                    break;
                case ObjectType.TestSet:
                    entityType = MigrationEntityType.TestSet;
                    break;
                case ObjectType.Component:
                    entityType = MigrationEntityType.Component;
                    break;
                case ObjectType.Project:
                    entityType = MigrationEntityType.Project;
                    break;
                case ObjectType.TestData:
                    entityType = MigrationEntityType.TestData;
                    break;
                case ObjectType.Queue:
                    entityType = MigrationEntityType.Queue;
                    break;
            }
            return entityType;
        }
        /// <summary>
        /// Uploads the file at the given path as an attachment on the job's project, attributed to
        /// the job's creator, and returns the new attachment id. Because the whole body sits inside
        /// the retry, each attempt reopens the file, and the stream is disposed when that attempt
        /// ends.
        /// </summary>
        protected async Task<Guid> AddProjectAttachmentAsync(ProjectMigrationJobDto migrationJob, string fileName)
        {
            return await Retry.IfThrowsAsync(async () =>
            {
                using (var fileStream = new System.IO.FileStream(fileName, FileMode.Open, System.IO.FileAccess.Read))
                {
                    fileStream.Position = 0;

                    // FileName keeps only the last segment of the path, dropping the directories,
                    // while FileSize is the full length of the opened file.
                    var command = new CreateAttachment
                    {
                        AttachmentSource = Attachment.Abstractions.Enums.AttachmentSource.TestManagementHub,
                        FileName = System.IO.Path.GetFileName(fileName),
                        FileSize = fileStream.Length,
                        ObjectId = migrationJob.ProjectId,
                        ObjectType = ObjectType.Project,
                        UserId = migrationJob.CreatedBy,
                        Stream = fileStream
                    };

                    // A new scope is created for each attempt so the attachment service gets its
                    // own scoped dependencies.
                    using var scope = _serviceScopeFactory.CreateScope();
                    var _attachmentService = scope.ServiceProvider.GetRequiredService<IAttachmentService>();

                    var attachmentDto = await _attachmentService.HandleStreamAsync(command, null, migrationJob.ProjectId);
                    return attachmentDto.Id;
                }
            }, _logger);
        }
    }
}
