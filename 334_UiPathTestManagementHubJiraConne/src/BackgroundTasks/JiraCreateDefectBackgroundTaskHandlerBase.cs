/*
 * Pushes a Test Manager defect to every Jira connection configured for its project. ExecuteAsync
 * maps the task arguments to a CreateJiraDefect, keeps only the linked requirements already synced
 * to Jira, fetches attachments and converts the description once. For each connection it stores a
 * local defect row with requirement links, then CreateDefectForJiraConnection creates the Jira
 * issue, uploads attachments, links requirements, marks the row Success and publishes
 * ConnectorDefectSynced. A failure on one connection is logged, the row is marked Failed, a Failed
 * event is published, and the loop continues with the next connection.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Jira.Connector.Converters;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Jira.Connector.Services;
using UiPath.TestManagementHub.JiraApi;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Jira.Connector.BackgroundTasks
{
    /// <summary>
    /// Handles the push of a defect to jira.
    /// </summary>
    public abstract class JiraCreateDefectBackgroundTaskHandlerBase : IBackgroundTaskHandler<JiraCreateDefectBackgroundTaskArgs, JiraBackgroundTask>
    {
        private readonly ILogger<JiraCreateDefectBackgroundTaskHandlerBase> _logger;
        private readonly IMapper _mapper;
        private readonly ISimpleServiceBus _simpleServiceBus;
        private readonly IJiraConnectionService _jiraConnectionService;
        private readonly IJiraDefectService _jiraDefectService;
        private readonly IJiraRequirementService _jiraRequirementService;
        private readonly IJiraApiClientFactory _jiraApiClientFactory;
        private readonly IJiraConnectorFactory _jiraConnectorFactory;
        private readonly IServiceProxy<IDefectAttachmentFacade> _defectAttachmentFacade;
        private readonly DescriptionToAtlassianTextFormattingConverter _defectDescriptionConverter;

        protected JiraCreateDefectBackgroundTaskHandlerBase(
            ILogger<JiraCreateDefectBackgroundTaskHandlerBase> logger,
            IMapper mapper,
            ISimpleServiceBus simpleServiceBus,
            IJiraConnectionService jiraConnectionService,
            IJiraDefectService jiraDefectService,
            IJiraRequirementService jiraRequirementService,
            IJiraApiClientFactory jiraApiClientFactory,
            IJiraConnectorFactory jiraConnectorFactory,
            IServiceProxy<IDefectAttachmentFacade> defectAttachmentFacade,
            DescriptionToAtlassianTextFormattingConverter defectDescriptionConverter)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _simpleServiceBus = simpleServiceBus ?? throw new ArgumentNullException(nameof(simpleServiceBus));
            _jiraConnectionService = jiraConnectionService ?? throw new ArgumentNullException(nameof(jiraConnectionService));
            _jiraDefectService = jiraDefectService ?? throw new ArgumentNullException(nameof(jiraDefectService));
            _jiraRequirementService = jiraRequirementService ?? throw new ArgumentNullException(nameof(jiraRequirementService));
            _jiraApiClientFactory = jiraApiClientFactory ?? throw new ArgumentNullException(nameof(jiraApiClientFactory));
            _jiraConnectorFactory = jiraConnectorFactory ?? throw new ArgumentNullException(nameof(jiraConnectorFactory));
            _defectAttachmentFacade = defectAttachmentFacade;
            _defectDescriptionConverter = defectDescriptionConverter;
        }

        public async Task<BackgroundTaskResult> ExecuteAsync(JiraCreateDefectBackgroundTaskArgs args, JiraBackgroundTask backgroundTask, CancellationToken ct = default)
        {
            var createDefect = _mapper.Map<CreateJiraDefect>(args);
            // Nullable.Value throws InvalidOperationException when the task has no correlation id,
            // so such a task fails before any lookup.
            createDefect.CorrelationId = backgroundTask.CorrelationId!.Value;

            // Connections are filtered by the factory's connector name and the Test Manager
            // project, then materialized once so the list can be both checked and iterated.
            var connections = (await _jiraConnectionService.GetDefectConnectionsByProjectIdAsync(_jiraConnectorFactory.Get().Name, createDefect.TmProjectId)).ToList();
            //search for jira connections with that project
            if (!connections.Any())
            {
                // With no connection for the project there is nothing to push, so the task reports
                // Ok without touching the database or Jira.
                return BackgroundTaskResult.Ok;
            }

            _logger.LogInformation("CreateDefectInJira {createDefect}", createDefect);

            var syncedJiraRequirements = (await _jiraRequirementService.GetJiraRequirementsByTmRequirementIdsAsync(createDefect.LinkedRequirements)).ToList();
            // Keeps only ids that have a Jira counterpart, e.g. three linked ids of which one was
            // synced leave a single id; the Select is lazy and reevaluated on each enumeration.
            createDefect.LinkedRequirements = syncedJiraRequirements.Select(req => req.TmRequirementId);

            // Fetched once by test case log id and shared by all connections.
            var attachments = await _defectAttachmentFacade.Service.GetAttachments(args.TmTestCaseLogId);

            // Converted once before the loop; converting inside it would run the conversion again
            // on already converted text for each further connection.
            createDefect.Description = _defectDescriptionConverter.Convert(createDefect.Description);

            foreach (var connection in connections)
            {
                // The same command object is reused, so ConnectionId is the only field that
                // changes between iterations.
                createDefect.ConnectionId = connection.Id;

                // The local row is stored before any Jira call, so a Jira failure still leaves a
                // row that can be marked Failed.
                var jiraDefectDto = await _jiraDefectService.CreateJiraDefectAsync(createDefect);

                var createDefectRequirements = _mapper.Map<CreateJiraDefectRequirements>(jiraDefectDto);
                // Overlays the command's mapped fields onto the object built from the stored
                // defect.
                _mapper.Map(createDefect, createDefectRequirements);

                // The links must exist now because CreateDefectForJiraConnection reads them back
                // by defect id and connection id to create Jira issue links.
                await _jiraDefectService.CreateJiraDefectRequirementLinksAsync(createDefectRequirements);

                // Only the Jira side is guarded; an exception from storing the row or links above
                // ends the whole task and skips the remaining connections.
                try
                {
                    jiraDefectDto = await CreateDefectForJiraConnection(backgroundTask, jiraDefectDto, connection, attachments);
                }
                catch (Exception e)
                {
                    // jiraDefectDto still holds the stored row here, because the assignment inside
                    // the try never completed.
                    _logger.LogWarning(e, $"Create Jira issue for defect {jiraDefectDto} failed.");
                    // No Jira issue reference is known, so the id is zeroed and the key emptied
                    // while the row is marked Failed.
                    UpdateJiraDefect updateJiraDefect = new UpdateJiraDefect()
                    {
                        CorrelationId = createDefect.CorrelationId,
                        Id = jiraDefectDto.Id,
                        JiraId = 0,
                        JiraKey = string.Empty,
                        SyncStatus = UiPath.TestManagementHub.Connectors.ConnectorContract.Enums.SyncStatus.Failed,
                    };

                    await _jiraDefectService.UpdateJiraDefectAsync(
                        updateJiraDefect);

                    // The failure event carries the Test Manager defect id and no key or URL.
                    var evt = new UiPath.TestManagementHub.Connectors.ConnectorContract.Events.ConnectorDefectSynced()
                    {
                        CorrelationId = createDefect.CorrelationId,
                        Id = createDefect.TmDefectId,
                        SyncStatus = UiPath.TestManagementHub.Connectors.ConnectorContract.Enums.SyncStatus.Failed,
                        Key = null,
                        ExternalUrl = null,
                    };

                    await _simpleServiceBus.Publish(evt);
                }
            }

            // Ok is returned even when some or all connections failed; those failures are reported
            // only through row status and events.
            return BackgroundTaskResult.Ok;
        }
        
        private async Task<JiraDefectDto> CreateDefectForJiraConnection(JiraBackgroundTask backgroundTask, JiraDefectDto jiraDefectDto, JiraConnectionDto jiraConnectionDto, System.Collections.Generic.IEnumerable<UiPath.TestManagementHub.Common.DTOs.AttachmentContentDto> attachments)
        {
            // Connection details are mapped to a client configuration, with the task's user id
            // attached.
            var jiraConfiguration = _mapper.Map<JiraConfiguration>(jiraConnectionDto);
            jiraConfiguration.TMUserId = backgroundTask.UserId;
            IJiraApiClient jiraApiClient = _jiraApiClientFactory.CreateJiraApiClient(jiraConfiguration);

            var jiraProject = await jiraApiClient.GetProjectByPrefixAsync(jiraConnectionDto.ProjectKey);
            int configuredIssueType = GetBugIssueTypeId(jiraProject, jiraConnectionDto.DefectType);
            // GetBugIssueTypeId returns -1 when the name is absent; this check also rejects zero
            // and raises PreconditionFailed, which ExecuteAsync catches.
            if (!(configuredIssueType > 0))
            {
                throw new UiPath.TestManagementHub.Common.Exceptions.HttpClientApiException("Issue type '" + jiraConnectionDto.DefectType + "' not found.", System.Net.HttpStatusCode.PreconditionFailed);
            }

            var createJiraIssue = new UiPath.TestManagementHub.JiraApi.Serialization.Post.CreateJiraIssue()
            {
                Fields = new UiPath.TestManagementHub.JiraApi.Serialization.Post.Field()
                {
                    Project = new UiPath.TestManagementHub.JiraApi.Serialization.Post.Project() { Id = jiraProject.Id.ToString() },
                    IssueType = new UiPath.TestManagementHub.JiraApi.Serialization.Post.Issuetype() { Id = configuredIssueType.ToString() },
                    Summary = jiraDefectDto.Name,
                    Description = jiraDefectDto.Description
                }
            };

            var jiraDefectIssue = await jiraApiClient.CreateJiraIssueAsync(createJiraIssue);

            //add all attachments
            foreach (var attachment in attachments)
            {
                // Uploads run one at a time; a failing upload throws after the issue already
                // exists in Jira, and the row is then marked Failed.
                await jiraApiClient.AddAttachmentToIssueAsync(attachment.Base64, jiraDefectIssue.Key, attachment.FileName);
            }

            var jiraIssueLinkTypes = await jiraApiClient.GetJiraIssueLinksAsync();
            // Uses the first link type Jira returns; an empty list throws and sends this
            // connection down the failure path.
            var issueLinkType = jiraIssueLinkTypes.IssueLinkTypes[0];

            //link to the requirements that also exist in jira
            var defectRequirements = await _jiraDefectService.GetJiraDefectRequirementLinksAsync(jiraDefectDto.Id, jiraDefectDto.ConnectionId);
            
            // Links are read from the database rather than the command, scoped to this defect and
            // connection.
            foreach (var defectRequirementDto in defectRequirements)
            {
                await CreateLinkToRequirements(jiraApiClient, jiraDefectIssue, issueLinkType, defectRequirementDto.RequirementId);
            }
            
            // The Jira issue supplies id and key, while the row id and correlation id come from
            // the stored defect and the task.
            var updateJiraDefect = _mapper.Map<UpdateJiraDefect>(jiraDefectIssue);
            updateJiraDefect.CorrelationId = backgroundTask.CorrelationId!.Value;
            updateJiraDefect.Id = jiraDefectDto.Id;
            updateJiraDefect.SyncStatus = UiPath.TestManagementHub.Connectors.ConnectorContract.Enums.SyncStatus.Success;
            jiraDefectDto = await _jiraDefectService.UpdateJiraDefectAsync(updateJiraDefect);

            // The event is mapped from the update command, then its Id is replaced with the Test
            // Manager defect id from the updated row.
            var connectorDefectSynced = _mapper.Map<UiPath.TestManagementHub.Connectors.ConnectorContract.Events.ConnectorDefectSynced>(updateJiraDefect);
            connectorDefectSynced.SyncStatus = UiPath.TestManagementHub.Connectors.ConnectorContract.Enums.SyncStatus.Success;
            connectorDefectSynced.Id = jiraDefectDto.TmDefectId;
            connectorDefectSynced.ExternalUrl = CreateJiraDefectUrl(jiraConnectionDto, jiraDefectDto.JiraKey);
            await _simpleServiceBus.Publish(connectorDefectSynced);

            return jiraDefectDto;
        }

        private async Task CreateLinkToRequirements(IJiraApiClient jiraApiClient, UiPath.TestManagementHub.JiraApi.Serialization.Get.JiraIssue jiraDefectIssue, UiPath.TestManagementHub.JiraApi.Serialization.Get.JiraIssueLinks.IssueLinkType issueLinkType, Guid tmRequirementId)
        {
            // Looked up by Test Manager requirement id alone; a lookup exception is not caught
            // here and fails the whole connection in ExecuteAsync.
            var jiraRequirement = await _jiraRequirementService.GetJiraRequirementByTmRequirementIdAsync(tmRequirementId);

            var createJiraIssueLink = new UiPath.TestManagementHub.JiraApi.Serialization.Post.CreateJiraIssueLink()
            {
                Type = new UiPath.TestManagementHub.JiraApi.Serialization.Post.LinkType() { Name = issueLinkType.Name },
                InIssue = new UiPath.TestManagementHub.JiraApi.Serialization.Post.InwardIssue() { Key = jiraRequirement.JiraKey },
                OutIssue = new UiPath.TestManagementHub.JiraApi.Serialization.Post.OutwardIssue() { Key = jiraDefectIssue.Key },
                LinkComment = new UiPath.TestManagementHub.JiraApi.Serialization.Post.Comment() { Body = "Linked Defect to Requirement" }
            };

            try
            {
                await jiraApiClient.CreateJiraIssueLinkAsync(createJiraIssueLink);
            }
            catch (UiPath.TestManagementHub.Common.Exceptions.HttpClientApiException)
            {
                _logger.LogWarning($"Linking issue {jiraRequirement.JiraKey} to {jiraDefectIssue.Key} failed for connection {jiraRequirement.ConnectionId}");
            }
        }

        private int GetBugIssueTypeId(UiPath.TestManagementHub.JiraApi.Serialization.Get.JiraProject jiraProject, string configuredIssueType)
        {
            // The first exact, case-sensitive name match wins; a configured "Bug" does not match
            // "bug".
            foreach (var issueType in jiraProject.IssueTypes)
            {
                if (issueType.Name == configuredIssueType)
                {
                    return issueType.Id;
                }
            }

            return -1;
        }

        /// <summary>
        /// Prefers WebUrl over ServerUrl when set, and adds a slash only if missing: base "host/"
        /// or "host" with key "ABC-1" both give "host/browse/ABC-1".
        /// </summary>
        protected virtual string CreateJiraDefectUrl(JiraConnectionDto connection, string issueKey)
        {
            var uri = connection.ServerUrl;
            if (!string.IsNullOrEmpty(connection.WebUrl))
            {
                uri = connection.WebUrl;
            }
            if (uri.EndsWith("/"))
                return uri + "browse/" + issueKey;
            return uri + "/browse/" + issueKey;
        }
    }
}
