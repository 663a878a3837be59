/*
 * Creates a Redmine issue for a test management defect and reports the outcome on the service bus.
 * The handler maps its arguments to a CreateRedmineDefect command stamped with the task's
 * correlation id and finds the project's Redmine defect connection. It also gathers the test case
 * log's attachments and the Redmine ids of linked requirements on that connection. It then creates
 * the issue with the connection's defect type, relates the requirements and uploads the
 * attachments. Once the try block is reached, a ConnectorDefectSynced event is published whether
 * or not creation succeeded.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Redmine.Connector.Converters;
using UiPath.TestManagementHub.Redmine.Connector.Payloads;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Redmine.Connector.Services;
using UiPath.TestManagementHub.RedmineApi;
using UiPath.TestManagementHub.RedmineApi.Serialization.Get;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks
{
    /// <summary>
    /// Input for one defect creation: the test management defect, project and test case log ids,
    /// the issue name and description, and the requirements to relate.
    /// </summary>
    public class RedmineCreateDefectBackgroundTaskArgs
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Guid TmDefectId { get; set; }

        public Guid TmProjectId { get; set; }

        public Guid TmTestCaseLogId { get; set; }

        public IEnumerable<Guid> LinkedTmRequirements { get; set; }
    }

    public class RedmineCreateDefectBackgroundTaskHandler : IBackgroundTaskHandler<RedmineCreateDefectBackgroundTaskArgs, RedmineBackgroundTask>
    {
        private readonly ILogger<RedmineCreateDefectBackgroundTaskHandler> _logger;
        private readonly IMapper _mapper;
        private readonly ISimpleServiceBus _simpleServiceBus;
        private readonly IServiceProxy<IDefectAttachmentFacade> _defectAttachmentFacade;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public RedmineCreateDefectBackgroundTaskHandler(ILogger<RedmineCreateDefectBackgroundTaskHandler> logger,
                                                        IMapper mapper,
                                                        ISimpleServiceBus simpleServiceBus,
                                                        IServiceProxy<IDefectAttachmentFacade> defectAttachmentFacade,
                                                        IServiceScopeFactory serviceScopeFactory)
        {
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
            _mapper = mapper ?? throw new System.ArgumentNullException(nameof(mapper));
            _simpleServiceBus = simpleServiceBus ?? throw new System.ArgumentNullException(nameof(simpleServiceBus));
            _defectAttachmentFacade = defectAttachmentFacade ?? throw new System.ArgumentNullException(nameof(defectAttachmentFacade));
            _serviceScopeFactory = serviceScopeFactory ?? throw new System.ArgumentNullException(nameof(serviceScopeFactory));
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(RedmineCreateDefectBackgroundTaskArgs args, RedmineBackgroundTask backgroundTask, CancellationToken ct = default)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            var connectionService = scope.ServiceProvider.GetRequiredService<IRedmineConnectionService>();
            var requirementService = scope.ServiceProvider.GetRequiredService<IRedmineRequirementService>();
            var clientFactory = scope.ServiceProvider.GetRequiredService<IRedmineApiClientFactory>();
            var descriptionConverter = scope.ServiceProvider.GetRequiredService<RedmineDefectDescriptionConverter>();
            
            var createDefect = _mapper.Map<CreateRedmineDefect>(args);
            // This throws when the task has no correlation id, so such a task fails before any
            // Redmine call.
            createDefect.CorrelationId = backgroundTask.CorrelationId.Value;

            _logger.LogInformation("Creating defect {createDefect}", createDefect);

            var redmineConnections = (await connectionService.GetDefectConnectionsByTmProjectIdAsync(createDefect.TmProjectId)).ToList();

            // A project with no defect connection ends the task as successful without publishing
            // any event.
            if (!redmineConnections.Any()) return BackgroundTaskResult.Ok;

            var attachments = await _defectAttachmentFacade.Service.GetAttachments(args.TmTestCaseLogId);
            // The description is converted before it becomes the issue body.
            createDefect.Description = descriptionConverter.Convert(createDefect.Description);

            // Single throws when the project has more than one defect connection. That happens
            // before the try block, so no event is published and the exception leaves the handler.
            var connection = redmineConnections.Single();
            
            // Keeps only requirements whose ConnectionId matches this connection and takes their
            // Redmine issue ids. Requirements synced through connections A and B, with this one
            // being A, yield only A's ids.
            var requirementIssueIds = (await requirementService.GetRedmineRequirementsByTmRequirementIdsAsync(createDefect.LinkedTmRequirements))
                .Where(r => r.ConnectionId == connection.Id)
                .Select(r => r.RedmineId)
                .ToArray();

            // The event exists before the API calls, so the finally block can publish it with
            // whatever status the try or catch set.
            var connectorDefectSynced = _mapper.Map<ConnectorDefectSynced>(createDefect);
            try
            {
                IRedmineApiClient client = clientFactory.CreateRedmineApiClient(_mapper.Map<RedmineConfiguration>(connection));
                
                // Resolves the numeric project id from the identifier; issue creation needs it
                // together with the defect type id.
                RedmineProject redmineProject = await client.GetRedmineProjectByProjectIdentifierAsync(connection.ProjectIdentifier, false);
                RedmineIssue defectFromRedmine = await client.CreateRedmineIssueAsync(redmineProject.Id, connection.DefectType.Id, createDefect.Name, createDefect.Description);

                // Status, key and URL are set only after the issue exists. Link and upload
                // failures below are logged inside their helpers and leave the status at Success;
                // for issue 42, Key is "42".
                connectorDefectSynced.SyncStatus = UiPath.TestManagementHub.Connectors.ConnectorContract.Enums.SyncStatus.Success;
                connectorDefectSynced.Key = $"{defectFromRedmine.Id}";
                connectorDefectSynced.ExternalUrl = CreateRedmineDefectUrl(connection, defectFromRedmine);

                await LinkDefectToRequirementsAsync(client, defectFromRedmine.Id, requirementIssueIds);
                await UploadAttachments(client, defectFromRedmine.Id, attachments);
            }
            catch (System.Exception ex)
            {
                // Any failure from client creation through URL building ends here and marks the
                // event Failed. Key and ExternalUrl keep whatever they held at that moment.
                _logger.LogWarning(ex, $"Create Redmine issue for defect {createDefect} failed.");
                connectorDefectSynced.SyncStatus = UiPath.TestManagementHub.Connectors.ConnectorContract.Enums.SyncStatus.Failed;
            }
            finally
            {
                await _simpleServiceBus.Publish(connectorDefectSynced);
            }

            return BackgroundTaskResult.Ok;
        }

        private string CreateRedmineDefectUrl(RedmineConnectionDto connection, RedmineIssue redmineIssue)
        {
            // Joins the server URL with the segments issues and the issue id, so issue 42 ends in
            // issues/42.
            return connection.ServerUrl.CombineAsUrlPath("issues", $"{redmineIssue.Id}");
        }

        private async Task UploadAttachments(IRedmineApiClient client, int redmineIssueId, IEnumerable<AttachmentContentDto> attachments)
        {
            // Each attachment is tried on its own: a failed Base64 decode or upload is logged and
            // the loop goes on to the next file.
            foreach (var attachment in attachments)
            {
                try
                {
                    await client.AddAttachmentAsync(redmineIssueId, attachment.FileName, System.Convert.FromBase64String(attachment.Base64), attachment.ContentType);
                }
                catch (System.Exception ex)
                {
                    _logger.LogError(ex, $"Upload attachment to redmine issue failed, redmineIssueId={redmineIssueId}, fileName={attachment.FileName}");
                }
            }
        }

        private async Task LinkDefectToRequirementsAsync(IRedmineApiClient client, int redmineIssueId, int[] requirementIssueIds)
        {
            // Each relation is added separately, so one failed link does not stop the rest; an
            // empty array adds nothing.
            foreach (var requirementIssueId in requirementIssueIds)
            {
                try
                {
                    await client.AddRelatedIssueAsync(redmineIssueId, requirementIssueId);
                }
                catch(System.Exception ex)
                {
                    _logger.LogError(ex, $"Linking defect to requirement failed, redmineIssueId={redmineIssueId}, requirementIssueId={requirementIssueId}");
                }
            }
        }
    }
}
