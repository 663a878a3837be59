/*
 * Creates a defect in each ServiceNow connection configured for a Test Manager project and reports
 * every per-connection outcome on the service bus. ExecuteAsync maps the task arguments to a
 * CreateDefect and loads the project's defect connections. It then fetches the test-case-log
 * attachments and the linked requirements, grouped by connection, once before looping. For each
 * connection it builds an API client from that connection's credentials, creates an rm_defect
 * linked to that connection's requirement sys_ids, uploads the attachments, and publishes a
 * ConnectorDefectSynced marked Success or Failed. A failure on one connection is logged and does
 * not stop the others.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Converters;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.ServiceNow.Api;
using UiPath.TestManagementHub.ServiceNow.Api.Abstractions.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Services;
using UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ServiceNow.Connector.BackgroundTasks;

[BackgroundTaskHandler(HandlerName)]
public class ServiceNowCreateDefectBackgroundTaskHandler : IBackgroundTaskHandler<ServiceNowCreateDefectBackgroundTaskArgs, ServiceNowBackgroundTask>
{
    public const string HandlerName = nameof(ServiceNowCreateDefectBackgroundTaskHandler);

    private readonly ILogger<ServiceNowCreateDefectBackgroundTaskHandler> _logger;
    private readonly IServiceNowConnectionService _connectionService;
    private readonly IServiceNowConfigurationService _configurationService;
    private readonly IServiceNowRequirementService _requirementService;
    private readonly IServiceNowApiClientFactory _clientFactory;
    private readonly IMapper _mapper;
    private readonly DefectDescriptionSimpleTextAreaConverter _descriptionConverter;
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IServiceProxy<IDefectAttachmentFacade> _defectAttachmentFacade;

    public ServiceNowCreateDefectBackgroundTaskHandler(
        ILogger<ServiceNowCreateDefectBackgroundTaskHandler> logger,
        IServiceNowConnectionService connectionService,
        IServiceNowConfigurationService configurationService,
        IServiceNowRequirementService requirementService,
        IServiceNowApiClientFactory clientFactory,
        IMapper mapper,
        DefectDescriptionSimpleTextAreaConverter descriptionConverter,
        ISimpleServiceBus simpleServiceBus,
        IServiceProxy<IDefectAttachmentFacade> defectAttachmentFacade)
    {
        _logger = logger;
        _connectionService = connectionService;
        _configurationService = configurationService;
        _requirementService = requirementService;
        _clientFactory = clientFactory;
        _mapper = mapper;
        _descriptionConverter = descriptionConverter;
        _simpleServiceBus = simpleServiceBus;
        _defectAttachmentFacade = defectAttachmentFacade;
    }
    
    public async Task<BackgroundTaskResult> ExecuteAsync(ServiceNowCreateDefectBackgroundTaskArgs args, ServiceNowBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        var createDefect = _mapper.Map<CreateDefect>(args);
        // Value throws if the task carries no correlation id. It is set here, before the
        // per-connection Map calls below read from createDefect.
        createDefect.CorrelationId = backgroundTask.CorrelationId.Value;

        _logger.LogInformation($"Starting background task {nameof(ServiceNowCreateDefectBackgroundTaskArgs)} with args: {args}");

        var serviceNowConnection = (await GetDefectConnectionsForProjectAsync(createDefect.TmProjectId)).ToList();
        // A project with no defect connections ends the task as Ok without fetching attachments or
        // requirements.
        if (!serviceNowConnection.Any())
        {
            return BackgroundTaskResult.Ok;
        }

        // Fetched once and shared by every connection; the result may be null, which the upload
        // step checks.
        var attachments = await _defectAttachmentFacade.Service.GetAttachments(args.TmTestCaseLogId);

        // A single lookup covering all linked requirements, keyed by connection id so each
        // connection only links its own requirements.
        var requirementsPerConnection = await GetRequirementsGroupedByConnectionAsync(createDefect.LinkedTmRequirements);

        foreach (var connection in serviceNowConnection)
        {
            // A connection with none of the linked requirements keeps an empty array, which later
            // becomes an empty LinkedItems string.
            var requirementSysId = Array.Empty<string>();
            if (requirementsPerConnection.TryGetValue(connection.Id, out var requirementsForConnection))
                requirementSysId = requirementsForConnection.Select(r => r.SysId).ToArray();

            // A fresh event per connection, so the status, key and URL of one connection cannot
            // carry over to the next.
            var connectorDefectSynced = _mapper.Map<ConnectorDefectSynced>(createDefect);
            try
            {
                var defectSysId = await CreateServiceNowArtifactsAsync(createDefect, connection, requirementSysId, attachments);
                connectorDefectSynced.SyncStatus = SyncStatus.Success;
                connectorDefectSynced.Key = defectSysId.DisplayValue;
                connectorDefectSynced.ExternalUrl = ServiceNowServiceHelper.CreateEntityUrl(connection.ServerUrl, "rm_defect", defectSysId.SysId);
            }
            catch (Exception e)
            {
                // Swallowing the exception lets the remaining connections still be processed; only
                // the status changes to Failed.
                _logger.LogWarning(e, $"Create ServiceNow-defect for defect {createDefect} failed.");
                connectorDefectSynced.SyncStatus = SyncStatus.Failed;
            }
            finally
            {
                // Runs on both success and failure, so every connection yields exactly one event;
                // an exception from Publish itself leaves the loop.
                await _simpleServiceBus.Publish(connectorDefectSynced);
            }
        }

        return BackgroundTaskResult.Ok;
    }

    /// <summary>
    /// Creates the defect first, then uploads attachments one at a time against its SysId. An
    /// exception during upload reaches the caller's catch, which reports Failed even though the
    /// defect record already exists.
    /// </summary>
    private async Task<ResultDto> CreateServiceNowArtifactsAsync(
        CreateDefect createDefect,
        ServiceNowConnectionDto connection,
        string[] requirementSysId,
        IEnumerable<AttachmentContentDto> attachments)
    {
        var client = await GetClientForConnectionAsync(connection);
        var defectCreationResult = await CreateDefectForServiceNowConnectionAsync(client, createDefect, requirementSysId);
        
        if (attachments != null)
        {
            foreach (var attachment in attachments)
            {
                // Convert.FromBase64String throws FormatException on malformed content, and that
                // exception propagates the same way.
                await client.UploadAttachmentAsync("rm_defect", defectCreationResult.SysId,
                    attachment.FileName, Convert.FromBase64String(attachment.Base64));
            }
        }

        return defectCreationResult;
    }

    private async Task<IEnumerable<ServiceNowConnectionDto>> GetDefectConnectionsForProjectAsync(Guid tmProjectId)
    {
        return await _connectionService.GetDefectConnectionsByTmProjectIdAsync(tmProjectId);
    }

    /// <summary>
    /// Example: requirements A and B on connection 1 and C on connection 2 give {1: [A, B], 2:
    /// [C]}.
    /// </summary>
    private async Task<Dictionary<Guid, List<ServiceNowRequirementDto>>> GetRequirementsGroupedByConnectionAsync(
        IEnumerable<Guid> linkedTmRequirementIds)
    {
        var requirements = await _requirementService.GetRequirementsByTmIds(linkedTmRequirementIds);
        var requirementsPerConnection = requirements
            .GroupBy(r => r.ConnectionId)
            .ToDictionary(
                g => g.Key,
                g => g.ToList()
            );
        return requirementsPerConnection;
    }

    private async Task<ResultDto> CreateDefectForServiceNowConnectionAsync(IServiceNowApiClient client,
        CreateDefect connectorDefect, string[] requirementSysId)
    {
        var createDefectDto = _mapper.Map<CreateDefectDto>(connectorDefect);
        // The description is converted after mapping, so the text sent to ServiceNow is the
        // converter's output, not the raw mapped value.
        createDefectDto.Description = _descriptionConverter.Convert(createDefectDto.Description);
        
        // Example: sys_ids ["a1", "b2"] become "a1,b2", and an empty array becomes "".
        createDefectDto.LinkedItems = string.Join(",", requirementSysId);
        var defectCreationResult = await client.CreateDefectAsync(createDefectDto);
        return defectCreationResult;
    }

    /// <summary>
    /// A new client is built per connection, with the stored password decrypted on every call.
    /// </summary>
    private async Task<IServiceNowApiClient> GetClientForConnectionAsync(ServiceNowConnectionDto serviceNowConnection)
    {
        var url = serviceNowConnection.ServerUrl;
        var password = await _configurationService.DecryptPasswordAsync(serviceNowConnection.Password);
        var userName = serviceNowConnection.UserName;
        return _clientFactory.CreateApiClient(url, userName, password);
    }
}
