/*
 * Pushes one test-management defect out to every Azure DevOps defect connection of its project.
 * The handler maps the task arguments to a CreateAzureDevOpsDefect command and stamps it with the
 * task's correlation id. It then loads the project's connections, the test case log's attachments
 * and the linked requirements grouped by connection. For each connection it builds an API client
 * from the decrypted token, creates the work item, links it to that connection's requirements and
 * uploads the attachments. It publishes one ConnectorDefectSynced event per connection, marked
 * Success or Failed. A failing connection is logged and does not stop the others, and every return
 * yields Ok.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.AzureDevOps.Api;
using UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;
using UiPath.TestManagementHub.AzureDevOps.Connector.Converters;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Services;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.BackgroundTasks;

/// <summary>
/// Task payload. ExecuteAsync maps it through AutoMapper into a CreateAzureDevOpsDefect, but it
/// also reads TmTestCaseLogId directly from here to fetch attachments.
/// </summary>
public class AzureDevOpsCreateDefectBackgroundTaskArgs
{
    public string Name { get; set; }

    public string Description { get; set; }

    public Guid TmDefectId { get; set; }

    public Guid TmProjectId { get; set; }

    /// <summary>
    /// Identifies the test case log whose attachments are uploaded to every created work item.
    /// </summary>
    public Guid TmTestCaseLogId { get; set; }

    /// <summary>
    /// Test-management requirement ids. They are resolved to Azure DevOps work item ids per
    /// connection before linking.
    /// </summary>
    public IEnumerable<Guid> LinkedTmRequirements { get; set; }
}

public class
    AzureDevOpsCreateDefectBackgroundTaskHandler : IBackgroundTaskHandler<AzureDevOpsCreateDefectBackgroundTaskArgs,
        AzureDevOpsBackgroundTask>
{
    private readonly ILogger<AzureDevOpsCreateDefectBackgroundTaskHandler> _logger;
    private readonly IAzureDevOpsConnectionService _connectionService;
    private readonly IAzureDevOpsConfigurationService _configurationService;
    private readonly IAzureDevOpsRequirementService _requirementService;
    private readonly IAzureDevOpsApiClientFactory _clientFactory;
    private readonly IMapper _mapper;
    private readonly DescriptionToHtmlConverter _descriptionConverter;
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IServiceProxy<IDefectAttachmentFacade> _defectAttachmentFacade;

    public AzureDevOpsCreateDefectBackgroundTaskHandler(ILogger<AzureDevOpsCreateDefectBackgroundTaskHandler> logger,
        IAzureDevOpsConnectionService connectionService, IAzureDevOpsConfigurationService configurationService,
        IAzureDevOpsRequirementService requirementService, IAzureDevOpsApiClientFactory clientFactory, IMapper mapper,
        DescriptionToHtmlConverter descriptionConverter, ISimpleServiceBus simpleServiceBus,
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

    public async Task<BackgroundTaskResult> ExecuteAsync(AzureDevOpsCreateDefectBackgroundTaskArgs args,
        AzureDevOpsBackgroundTask backgroundTask, CancellationToken ct = new())
    {
        var createDefect = _mapper.Map<CreateAzureDevOpsDefect>(args);

        // Requires the task to carry a correlation id. A missing one throws here, before any
        // connection is read or any event is published.
        createDefect.CorrelationId = backgroundTask.CorrelationId!.Value;

        _logger.LogInformation("Creating defect {createDefect}", createDefect);

        // Materialized once so the emptiness check and the loop do not query the connection
        // service twice.
        var azureDevOpsConnections = (await GetDefectConnectionsForProjectAsync(createDefect.TmProjectId)).ToList();

        // A project with no defect connections finishes as Ok without fetching attachments or
        // publishing any event.
        if (!azureDevOpsConnections.Any())
        {
            return BackgroundTaskResult.Ok;
        }

        // Fetched once and reused for every connection. A failure here is outside the
        // per-connection try, so it ends the whole task.
        var attachments = await _defectAttachmentFacade.Service.GetAttachments(args.TmTestCaseLogId);

        // Converted once, before the loop, so each connection receives the same HTML description.
        createDefect.Description = _descriptionConverter.Convert(createDefect.Description);

        // Keyed by connection id. Example: requirements A and B on connection X and C on
        // connection Y give {X: [A, B], Y: [C]}.
        var requirementsPerConnection = await GetRequirementsGroupedByConnectionAsync(createDefect.LinkedTmRequirements);

        foreach (var connection in azureDevOpsConnections)
        {
            // Stays empty for a connection that has no linked requirements, which makes
            // LinkDefectToRequirementsAsync skip the link call.
            string[] requirementWorkItemIds = Array.Empty<string>();
            if(requirementsPerConnection.TryGetValue(connection.Id, out var requirementsForConnection))
                requirementWorkItemIds = requirementsForConnection.Select(r => r.AzureDevOpsId).ToArray();

            // Created before the try so the finally block can publish it even when building the
            // client or creating the work item throws.
            var defectSyncedEvent = _mapper.Map<ConnectorDefectSynced>(createDefect);

            try
            {
                var client = await GetClientForConnectionAsync(connection);

                var defectWorkItem =
                    await CreateDefectForAzureDevOpsConnectionAsync(client, connection.DefectType, createDefect);

                // Set right after the work item exists. If linking or uploading then throws, the
                // catch changes the status to Failed while Key and ExternalUrl keep their values.
                defectSyncedEvent.SyncStatus = SyncStatus.Success;
                defectSyncedEvent.Key = defectWorkItem.Id;
                defectSyncedEvent.ExternalUrl = defectWorkItem.Links.Html.Href.ToString();

                await LinkDefectToRequirementsAsync(client, defectWorkItem.Id, requirementWorkItemIds);
                await UploadAttachments(client, defectWorkItem.Id, attachments);

            }
            catch (Exception e)
            {
                // Logged as a warning only; the loop goes on with the next connection.
                _logger.LogWarning(e, $"Create AzureDevOps issue for defect {createDefect} failed.");
                defectSyncedEvent.SyncStatus = SyncStatus.Failed;
            }
            finally
            {
                // Runs on success and on failure, so each connection yields exactly one published
                // event.
                await _simpleServiceBus.Publish(defectSyncedEvent);
            }
        }

        return BackgroundTaskResult.Ok;
    }

    /// <summary>
    /// Uploads sequentially, one call per attachment. Invalid Base64 throws FormatException, which
    /// ExecuteAsync's catch turns into a Failed status for that connection.
    /// </summary>
    private async Task UploadAttachments(IAzureDevOpsApiClient client, string defectWorkItemId,
        IEnumerable<AttachmentContentDto> attachments)
    {
        foreach (var attachment in attachments)
        {
            await client.AddAttachmentAsync(defectWorkItemId, attachment.FileName,
                Convert.FromBase64String(attachment.Base64), "");
        }
    }

    private async Task<IEnumerable<Payloads.DTOs.AzureDevOpsConnectionDto>> GetDefectConnectionsForProjectAsync(
        Guid tmProjectId)
    {
        return await _connectionService.GetDefectConnectionsByTmProjectIdAsync(tmProjectId);
    }

    /// <summary>
    /// Lets ExecuteAsync look up each connection's requirements in constant time. Connections with
    /// no matching requirements are simply absent from the dictionary.
    /// </summary>
    private async Task<Dictionary<Guid, List<Payloads.DTOs.AzureDevOpsRequirementDto>>>
        GetRequirementsGroupedByConnectionAsync(
            IEnumerable<Guid> linkedTmRequirementIds)
    {
        var requirements = await _requirementService.GetRequirementsByTmIds(linkedTmRequirementIds);
        return requirements.GroupBy(r => r.ConnectionId).ToDictionary(g => g.Key, g => g.ToList());
    }

    private async Task<WorkItemDto> CreateDefectForAzureDevOpsConnectionAsync(IAzureDevOpsApiClient client,
        string defectType,
        CreateAzureDevOpsDefect azureConnectorDefect)
    {
        // The exact, case-sensitive type name "Bug" goes to the dedicated bug endpoint. Any other
        // configured type is created generically under its own name.
        if (defectType == "Bug")
        {
            return await client.CreateBugWorkItemAsync(azureConnectorDefect.Name, azureConnectorDefect.Description);
        }

        return await client.CreateWorkItemAsync(defectType, azureConnectorDefect.Name,
            azureConnectorDefect.Description);
    }

    private async Task LinkDefectToRequirementsAsync(IAzureDevOpsApiClient client, string defectWorkItemId,
        string[] requirementWorkItemIds)
    {
        // Matches only a non-null array with at least one id, so no link request is sent for an
        // empty list.
        if (requirementWorkItemIds is { Length: > 0 })
        {
            await client.AddForwardLinkToWorkItemsAsync(defectWorkItemId, requirementWorkItemIds, null);
        }
    }

    /// <summary>
    /// Decrypts the stored personal access token on every call, so each connection gets its own
    /// client with its own credentials.
    /// </summary>
    private async Task<IAzureDevOpsApiClient> GetClientForConnectionAsync(
        Payloads.DTOs.AzureDevOpsConnectionDto azureDevOpsConnection)
    {
        var url = azureDevOpsConnection.ServerUrl;
        // Only the encrypted token is kept on the connection DTO; the plain value exists only long
        // enough to build the client.
        var pat = await _configurationService.DecryptPatAsync(azureDevOpsConnection.PersonalAccessToken);
        var project = azureDevOpsConnection.ProjectName;

        return _clientFactory.CreateAzureDevOpsApiClient(url, project, pat);
    }
}
