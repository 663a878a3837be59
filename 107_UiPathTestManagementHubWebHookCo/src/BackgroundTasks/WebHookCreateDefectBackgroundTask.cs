using AutoMapper;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.Services;

namespace UiPath.TestManagementHub.WebHook.Connector.BackgroundTasks;

public class WebHookCreateDefectBackgroundTaskArgs
{
    public string Name { get; set; }

    public string Description { get; set; }

    public Guid TmDefectId { get; set; }

    public Guid TmProjectId { get; set; }

    public Guid TmTestCaseLogId { get; set; }

    public IEnumerable<Guid> LinkedTmRequirements { get; set; }
}

/// <summary>
/// Sends defect.create with the test case log's attachments to each defect connection of the
/// project. A response with a key syncs the defect at once; one without leaves it to the
/// webhook's call back to the defects endpoint; a failed call marks it failed.
/// </summary>
public class WebHookCreateDefectBackgroundTaskHandler : IBackgroundTaskHandler<WebHookCreateDefectBackgroundTaskArgs, WebHookBackgroundTask>
{
    private readonly ILogger<WebHookCreateDefectBackgroundTaskHandler> _logger;
    private readonly IMapper _mapper;
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IServiceProxy<IDefectAttachmentFacade> _defectAttachmentFacade;
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public WebHookCreateDefectBackgroundTaskHandler(ILogger<WebHookCreateDefectBackgroundTaskHandler> logger,
        IMapper mapper,
        ISimpleServiceBus simpleServiceBus,
        IServiceProxy<IDefectAttachmentFacade> defectAttachmentFacade,
        IServiceScopeFactory serviceScopeFactory)
    {
        _logger = logger;
        _mapper = mapper;
        _simpleServiceBus = simpleServiceBus;
        _defectAttachmentFacade = defectAttachmentFacade;
        _serviceScopeFactory = serviceScopeFactory;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(WebHookCreateDefectBackgroundTaskArgs args, WebHookBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        using var scope = _serviceScopeFactory.CreateScope();
        var connectionService = scope.ServiceProvider.GetRequiredService<IWebHookConnectionService>();
        var invocationService = scope.ServiceProvider.GetRequiredService<IWebHookInvocationService>();
        var responseValidator = scope.ServiceProvider.GetRequiredService<IValidator<DefectWebHookResponseDto>>();

        var connections = (await connectionService.GetDefectConnectionsByTmProjectIdAsync(args.TmProjectId)).ToList();
        if (!connections.Any()) return BackgroundTaskResult.Ok;

        var payload = _mapper.Map<DefectWebHookDto>(args);
        var attachments = await _defectAttachmentFacade.Service.GetAttachments(args.TmTestCaseLogId);
        payload.Attachments = _mapper.Map<List<WebHookAttachmentDto>>(attachments);

        foreach (var connection in connections)
        {
            var connectorDefectSynced = new ConnectorDefectSynced
            {
                CorrelationId = backgroundTask.CorrelationId ?? Guid.Empty,
                Id = args.TmDefectId,
            };
            try
            {
                var response = (await invocationService.InvokeWebHookAsync(connection, payload))?.ToObject<DefectWebHookResponseDto>();
                if (response == null || !(await responseValidator.ValidateAsync(response, ct)).IsValid)
                {
                    _logger.LogInformation($"Web hook {connection.PayloadUrl} gave no defect key for {args.TmDefectId}; waiting for its call back.");
                    continue;
                }

                connectorDefectSynced.Key = response.Key;
                connectorDefectSynced.ExternalUrl = response.Url;
                connectorDefectSynced.SyncStatus = SyncStatus.Success;
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, $"Create defect {args.TmDefectId} through web hook {connection.PayloadUrl} failed.");
                connectorDefectSynced.SyncStatus = SyncStatus.Failed;
            }

            await _simpleServiceBus.Publish(connectorDefectSynced);
        }

        return BackgroundTaskResult.Ok;
    }
}
