/*
 * Exports one queue as a versioned solution resource. It loads the queue by its key, maps it to
 * QueueDefinitionDto, and then fills in the retention settings if either queue retention feature
 * is on.
 */
using System.Reflection;
using Abp.Dependency;
using AutoMapper;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.AutomationSolutions.Dtos;
using UiPath.Orchestrator.AutomationSolutions.Resources;
using UiPath.Orchestrator.AutomationSolutions.Resources.V1;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Retention;
using UiPath.Orchestrator.Retention.Queues.Features;

namespace UiPath.Orchestrator.AutomationSolutions.Services.ExportHandlers;

public class QueueExportHandler : IResourceExportHandler, ITransientDependency
{
    private readonly IQueueDefinitionsService _queueDefinitionService;
    private readonly IMapper _solutionMapper;
    private readonly IQueueRetentionService _queueRetentionService;
    private readonly IUiFeatureChecker _featureChecker;

    public QueueExportHandler(IQueueDefinitionsService queueDefinitionService, IMapper solutionMapper, IQueueRetentionService queueRetentionService, IUiFeatureChecker featureChecker)
    {
        _queueDefinitionService = queueDefinitionService;
        SupportedKind = Kind.Queue;
        _solutionMapper = solutionMapper;
        _queueRetentionService = queueRetentionService;
        _featureChecker = featureChecker;
    }

    public Kind SupportedKind { get; }

    public async Task<ISolutionResource> ExportAsync(ResourceIdentificationDto resource)
    {
        try
        {
            // The key must parse as a GUID. A FormatException here is not caught below and reaches
            // the caller.
            var queueDefinition = await _queueDefinitionService.GetInstanceAsync(Guid.Parse(resource.Key));
            var mappedQueueDefinition = _solutionMapper.Map<QueueDefinitionDto>(queueDefinition);
            // This reads the version string from the VersionAttribute on QueueDefinitionDto, which
            // is "orchestrator.uipath.com/v1".
            var apiVersion = System.Attribute.GetCustomAttribute(typeof(QueueDefinitionDto), typeof(VersionAttribute)) as VersionAttribute;

            var isQueueRetentionEnabled = await _featureChecker.IsApplicationFeatureEnabledAsync("Features.QueuesDataArchiving.Enabled");
            if (!isQueueRetentionEnabled)
            {
                // The second flag is checked only when the first is off, so retention is exported
                // if either flag is on.
                isQueueRetentionEnabled = await _featureChecker.IsApplicationFeatureEnabledAsync("Features.QueuesDataArchivingPhase2.Enabled");
            }

            if (isQueueRetentionEnabled)
            {
                var queueRetention = await _queueRetentionService.GetAsync(queueDefinition.Id);
                mappedQueueDefinition.RetentionAction = queueRetention.Action.ToString();
                // A null period is exported as 0.
                mappedQueueDefinition.RetentionPeriod = queueRetention.Period.GetValueOrDefault();
            }

            return new SolutionResource<SolutionResourceDto>(apiVersion.Version, SupportedKind, mappedQueueDefinition);
        }
        catch (UiPath.Orchestrator.Core.Exceptions.NotFoundException)
        {
            // Only a missing queue turns into an unknown resource. Any other exception propagates.
            return new UnknownSolutionResource(resource);
        }
    }
}
