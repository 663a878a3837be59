/*
 * Installs, uninstalls, exports and commits automation solutions for tasks. Installation unpacks
 * the archive, records a deployment from its metadata and then queues a background install handler
 * with the resources JSON. Uninstallation validates its arguments before queuing a background
 * uninstall handler. Export groups identifiers by kind and sends each group to export handlers
 * picked by generic type, and it rejects the whole request if any identifier ends up as an
 * UnknownResource. Commit passes the deployment key and instance id to the deployment manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application;
using UiPath.Orchestrator.AutomationSolutions.Core.Dtos;
using UiPath.Orchestrator.AutomationSolutions.Core.Enums;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources;
using UiPath.Orchestrator.AutomationSolutions.Core.Resources.Metadata.V1;
using UiPath.Orchestrator.AutomationSolutions.Core.Services;
using UiPath.Orchestrator.AutomationSolutions.Core.Services.Export;
using UiPath.Orchestrator.AutomationSolutions.Core.Validators;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.Model.AutomationSolutions;
using UiPath.Orchestrator.Core.Model.BackgroundTasks;
using UiPath.Orchestrator.Resources.Enums;
using UiPath.Orchestrator.Tasks.Solutions.Resources;
using UiPath.Orchestrator.Tasks.Solutions.Services.Exports;
using UiPath.Orchestrator.Tasks.Solutions.Services.Install;
using UiPath.Orchestrator.Tasks.Solutions.Services.Uninstall;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Tasks.Solutions.Services
{
    public class TaskSolutionsService : UiPathAppServiceBase, ISolutionsService
    {
        private readonly ISolutionArchiveExtractor _solutionArchiveExtractor;
        private readonly IUiBackgroundTaskService<UiBackgroundTask> _backgroundTasksService;
        private readonly IEnumerable<IResourcesExportHandler> _handlers;
        private readonly TaskSolutionDeploymentManager _solutionDeploymentManager;
        private readonly ISolutionResourceSerializer _solutionResourceSerializer;
        private readonly IActionValidator<UninstallSolutionArgs> _uninstallValidator;
        public TaskSolutionsService(ISolutionArchiveExtractor solutionArchiveExtractor, IUiBackgroundTaskService<UiBackgroundTask> backgroundTasksService, TaskSolutionDeploymentManager solutionDeploymentManager, IEnumerable<IResourcesExportHandler> handlers, ISolutionResourceSerializer solutionResourceSerializer, IActionValidator<UninstallSolutionArgs> uninstallValidator)
        {
            _solutionArchiveExtractor = solutionArchiveExtractor;
            _backgroundTasksService = backgroundTasksService;
            _solutionDeploymentManager = solutionDeploymentManager;
            _handlers = handlers;
            _solutionResourceSerializer = solutionResourceSerializer;
            _uninstallValidator = uninstallValidator;
        }

        /// <inheritdoc cref="ISolutionsService.InstallAsync" />
        public async Task<SolutionResult> InstallAsync(
            Guid deploymentKey,
            string instanceId,
            Guid? rootFolderKey,
            Stream solutionArchiveStream
        )
        {
            // The extracted archive supplies two parts: the metadata JSON, deserialized just
            // below, and the resources JSON, which is handed to the background install task.
            var solutionArchive = _solutionArchiveExtractor.Extract(solutionArchiveStream, false);
            SolutionMetadataDto metadata = _solutionResourceSerializer.DeserializeMetadata(
                solutionArchive.MetadataJson
            );

            // The deployment is recorded as an Installation and awaited before the task is queued,
            // so the record already exists when the background handler can start.
            await _solutionDeploymentManager.AddAsync(
                deploymentKey,
                instanceId,
                rootFolderKey,
                metadata,
                DeploymentType.Installation
            );

            var installSolutionArgs = new InstallSolutionArgs(deploymentKey, instanceId, rootFolderKey)
            {
                SolutionResourceJson = solutionArchive.ResourcesJson
            };

            // MaxRetries = 0 means a failed install is not run again by the background task
            // service.
            await _backgroundTasksService
                .EnqueueAsync<InstallTaskSolutionHandler>(
                    installSolutionArgs,
                    new BackgroundTaskOptions { MaxRetries = 0 }.UseRequestContext()
                );
            // Returns an Installing status at once. The actual install happens later in the queued
            // handler.
            return SolutionResult.Installing(deploymentKey, instanceId, "actioncenter.platform.example");
        }

        /// <inheritdoc cref="ISolutionsService.UninstallAsync" />
        public async Task<SolutionResult> UninstallAsync(Guid deploymentKey, string instanceId, List<BaseResourceIdentifier> resourceIdentifiers)
        {
            var uninstallSolutionArgs = new UninstallSolutionArgs
            {
                InstanceId = instanceId,
                DeploymentKey = deploymentKey,
                ResourceIdentifiers = resourceIdentifiers
            };

            // A failed validation is reported as an UninstallError result carrying the validator's
            // errors, not as an exception, and nothing is queued.
            var validatorResponse = await _uninstallValidator.ValidateAsync(uninstallSolutionArgs);
            if (!validatorResponse.Success)
            {
                return SolutionResult.UninstallError(deploymentKey, instanceId, "actioncenter.platform.example", validatorResponse.Errors);
            }

            // Unlike install, default options are used here, so the retry count is whatever the
            // task service defaults to.
            await _backgroundTasksService.EnqueueAsync<UninstallTaskSolutionHandler>(uninstallSolutionArgs, new BackgroundTaskOptions().UseRequestContext());
            return SolutionResult.Uninstalling(deploymentKey, instanceId, "actioncenter.platform.example");
        }

        public async Task<SolutionResources> ExportAsync(IEnumerable<ExportableResourceIdentifier> resourceIdentifiers)
        {
            // Identifiers are grouped by Kind. Duplicate identifiers stay in their group and are
            // exported once per occurrence.
            var lookup = resourceIdentifiers
                .ToLookup(x => x.Kind, x => x);

            var resources = new List<ISolutionResource>();

            foreach ((Kind kind, IEnumerable<ExportableResourceIdentifier> x) in lookup)
            {
                // Only Kind.Task has a dedicated handler type. Every other kind looks for
                // UnknownResource handlers, and there may be none.
                IEnumerable<object> handlers = kind switch
                {
                    Kind.Task => _handlers.OfType<IResourcesExportHandler<Application.Dto.Tasks.TaskCatalogDto>>(),
                    _ => _handlers.OfType<IResourcesExportHandler<UnknownResource>>()
                };

                // Without a handler, every identifier in the group becomes an UnknownResource,
                // which causes the BadRequestException below.
                if (!handlers.Any())
                {
                    resources.AddRange(x.Select(x => new UnknownResource(x)));
                    continue;
                }

                // The handler is typed dynamic because handlers differ by generic argument, so
                // HandleAsync and GetTypeLookupAsync bind at runtime.
                dynamic handler = handlers.First();

                // With exactly one handler, it exports the whole group in one call.
                if (handlers.Count() == 1)
                {
                    resources.AddRange(await handler.HandleAsync(x));
                    continue;
                }

                // With several handlers, the first one splits the group by type. Each entry then
                // goes to the handler whose ExportType equals the entry's key. SingleOrDefault
                // throws if two handlers share an ExportType.
                var folderEntitiesByType = await handler.GetTypeLookupAsync(x);
                foreach (var folderEntitiesKvp in folderEntitiesByType)
                {
                    dynamic currentHandler =
                        handlers.SingleOrDefault(h => ((dynamic)h).ExportType == folderEntitiesKvp.Key);

                    if (currentHandler is not null)
                    {
                        resources.AddRange(await currentHandler.HandleAsync((IEnumerable<object>)folderEntitiesKvp.Value));
                        continue;
                    }

                    // When no handler matches an entry's type, every identifier of the whole kind
                    // group is added as unknown, not only that entry's.
                    resources.AddRange(x.Select(x => new UnknownResource(x)));
                }
            }

            // One unresolved identifier is enough to abort the entire export, and the message
            // lists all unresolved identifiers.
            var unknownResources = resources.OfType<UnknownResource>().ToArray();
            if (unknownResources.Any())
            {
                throw new BadRequestException(
                    ErrorCode.InvalidInput,
                    CreateErrorMessage(unknownResources)
                );
            }

            // Files gathers the attached files of every resource that implements IHasSolutionFile
            // into one flat list.
            var solutionResource = new SolutionResources
            {
                Resources = resources,
                Files = [.. resources.OfType<IHasSolutionFile>().SelectMany(x => x.Files)]
            };

            return solutionResource;
        }

        public async Task CommitAsync(Guid deploymentKey, string instanceId, Guid? rootFolderKey, CommitPhase commitPhase)
        {
            // Only the deployment key and instance id are passed to the commit.
            await _solutionDeploymentManager.CommitAsync(deploymentKey, instanceId);
        }

        private static LocalizableMessage CreateErrorMessage(IEnumerable<UnknownResource> faultyResources)
        {
            // Each unknown resource becomes "(kind K, key X)", and the entries are joined by
            // commas. For example, two Task keys a and b give "(kind Task, key a),(kind Task, key
            // b)".
            return LocalizableMessage.Create("Solutions_ResourceNotFound", string.Join(",", faultyResources.Select(rid => $"(kind {rid.Kind}, key {rid.Key})")));
        }
    }
}
