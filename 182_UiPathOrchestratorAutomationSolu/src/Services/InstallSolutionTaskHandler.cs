/*
 * Background task that installs a solution into a folder and then reports back. It scopes the
 * session and a unit of work to the folder, creates each queue in the arguments, and sets its
 * retention when a retention feature is on. After that it posts an Installed result to the
 * callback URL through the service-to-service client.
 */
using System.Threading;
using Abp.Domain.Uow;
using AutoMapper;
using Castle.Core.Logging;
using UiPath.Orchestrator.Application.Dto.Queues;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.AutomationSolutions.Dtos;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Retention;
using UiPath.Orchestrator.Retention.Queues.Features;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.AutomationSolutions.Services
{
    [BackgroundTaskHandler(HandlerName)]
    public class InstallSolutionTaskHandler : ITenantBackgroundTaskHandler<InstallSolutionArgs, IUiBackgroundTaskRuntimeInfo>
    {
        /// <summary>
        /// Name under which the task runner registers this handler.
        /// </summary>
        private const string HandlerName = "InstallSolution";
        private readonly IQueueDefinitionsService _queueDefinitionService;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IQueueRetentionService _queueRetentionService;
        private readonly IUiSession _uiSession;
        private readonly IMapper _mapper;
        private readonly IAutomationSolutionsClientFactory _automationSolutionsClientFactory;
        private readonly IUiFeatureChecker _uiFeatureChecker;

        public ILogger Logger { get; set; } = NullLogger.Instance;

        public InstallSolutionTaskHandler(
            IQueueDefinitionsService queueDefinitionService,
            IUnitOfWorkManager unitOfWorkManager,
            IUiSession uiSession,
            IQueueRetentionService queueRetentionService,
            IMapper mapper,
            IAutomationSolutionsClientFactory automationSolutionsClientFactory,
            IUiFeatureChecker uiFeatureChecker)
        {
            _queueDefinitionService = queueDefinitionService;
            _unitOfWorkManager = unitOfWorkManager;
            _uiSession = uiSession;
            _queueRetentionService = queueRetentionService;
            _mapper = mapper;
            _automationSolutionsClientFactory = automationSolutionsClientFactory;
            _uiFeatureChecker = uiFeatureChecker;
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(InstallSolutionArgs args, IUiBackgroundTaskRuntimeInfo backgroundTask, CancellationToken ct = default)
        {
            // Both the session and the unit of work are scoped to the target folder, so the queues
            // are created in that folder.
            using (_uiSession.UseOrganizationUnit(args.FolderId))
            {
                await _unitOfWorkManager.WithUnitOfWorkAsync(
                    async uow =>
                    {
                        using (uow.SetOrganizationUnitId(args.FolderId))
                        {
                            // Checked once before the loop, so every queue in one run uses the
                            // same answer.
                            var isQueueRetentionEnabled = await IsQueueRetentionEnabledAsync();

                            foreach (var queueResource in args.Queues)
                            {
                                // Each queue's spec is passed to CreateAsync after mapping, and
                                // the created id is then used for retention.
                                var queueDefinition = _mapper.Map<QueueDefinitionDto>(queueResource.Spec);
                                var queueDefinitionCreatedDto = await _queueDefinitionService.CreateAsync(queueDefinition);
                                if (isQueueRetentionEnabled)
                                {
                                    await _queueRetentionService.SetAsync(queueDefinitionCreatedDto.Id, new QueueRetentionSettingDto
                                    {
                                        QueueDefinitionId = queueDefinitionCreatedDto.Id,
                                        Action = Enum.Parse<RetentionAction>(queueResource.Spec.RetentionAction),
                                        Period = queueResource.Spec.RetentionPeriod
                                    });
                                }
                            }
                        }
                    });
            }
            // This runs only after the unit-of-work call returns without error. Any exception from
            // queue creation leaves ExecuteAsync without posting a result.
            var result = SolutionResult.Installed(args.DeploymentId, args.SolutionVersion, args.FolderKey);
            var client = await _automationSolutionsClientFactory.GetS2SClientAsync();
            await client.PostAsync(args.CallbackUrl, result);
            return BackgroundTaskResult.Ok;
        }
        /// <summary>
        /// True if either retention feature flag is on. The second flag is queried only when the
        /// first is off.
        /// </summary>
        private async Task<bool> IsQueueRetentionEnabledAsync()
        {
            var isQueueRetentionEnabled = await _uiFeatureChecker.IsApplicationFeatureEnabledAsync("Features.QueuesDataArchiving.Enabled");
            if (!isQueueRetentionEnabled)
            {
                isQueueRetentionEnabled = await _uiFeatureChecker.IsApplicationFeatureEnabledAsync("Features.QueuesDataArchivingPhase2.Enabled");
            }

            return isQueueRetentionEnabled;
        }
    }
}
