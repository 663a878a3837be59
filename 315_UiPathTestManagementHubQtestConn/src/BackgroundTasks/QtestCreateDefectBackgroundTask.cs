/*
 * Creates a defect in qTest for a test-manager defect, run as a background task. The handler maps
 * the args to a create command and looks up the project's defect connection, stopping quietly if
 * there is none. It then fetches the test case log's attachments and the qTest URLs of linked
 * requirements. It builds the defect from the project's field definitions, creates it, uploads
 * each attachment and posts one comment listing the requirements. The outcome is published on the
 * service bus as a synced event marked Success or Failed.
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
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Converters;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Qtest.Api;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Qtest.Connector.BackgroundTasks;

/// <summary>
/// Input of the create-defect task; the mapper turns it into the create command that the handler
/// works with.
/// </summary>
public class QtestCreateDefectBackgroundTaskArgs
{
    public string Name { get; set; }
    public string Description { get; set; }
    public Guid TmDefectId { get; set; }
    public Guid TmProjectId { get; set; }
    public Guid TmTestCaseLogId { get; set; }
    public IEnumerable<Guid> LinkedTmRequirements { get; set; }
}

public class QtestCreateDefectBackgroundTaskHandler : IBackgroundTaskHandler<QtestCreateDefectBackgroundTaskArgs, QtestBackgroundTask>
{
    private readonly ILogger<QtestCreateDefectBackgroundTaskHandler> _logger;
    private readonly IMapper _mapper;
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IServiceProxy<IDefectAttachmentFacade> _defectAttachmentFacade;
    private readonly DefectDescriptionSimpleTextAreaConverter _descriptionConverter;
    /// <summary>
    /// Used to open a scope per execution, so the connection, requirement and client-factory
    /// services live only for one run.
    /// </summary>
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public QtestCreateDefectBackgroundTaskHandler(
        ILogger<QtestCreateDefectBackgroundTaskHandler> logger,
        IMapper mapper,
        ISimpleServiceBus simpleServiceBus,
        DefectDescriptionSimpleTextAreaConverter descriptionConverter,
        IServiceProxy<IDefectAttachmentFacade> defectAttachmentFacade,
        IServiceScopeFactory serviceScopeFactory)
    {
        _logger = logger;
        _mapper = mapper;
        _simpleServiceBus = simpleServiceBus;
        _descriptionConverter = descriptionConverter;
        _defectAttachmentFacade = defectAttachmentFacade;
        _serviceScopeFactory = serviceScopeFactory;
    }

    public async Task<BackgroundTaskResult> ExecuteAsync(QtestCreateDefectBackgroundTaskArgs args, QtestBackgroundTask backgroundTask, CancellationToken ct = default)
    {
        using var scope = _serviceScopeFactory.CreateScope();
        var connectionService = scope.ServiceProvider.GetRequiredService<IQtestConnectionService>();
        var requirementService = scope.ServiceProvider.GetRequiredService<IQtestRequirementService>();
        var clientFactory = scope.ServiceProvider.GetRequiredService<IQtestApiClientFactory>();

        var createDefectCmd = _mapper.Map<CreateQtestDefect>(args);
        // The task must carry a correlation id, since Value on a null Guid? throws; it ties the
        // command and the published event to this run.
        createDefectCmd.CorrelationId = backgroundTask.CorrelationId.Value;
        _logger.LogInformation("Creating defect {createDefectCmd}", createDefectCmd);
        
        // With no defect connection for the project, nothing is created and no event is published;
        // the task still ends Ok.
        var qtestConnections = (await connectionService.GetDefectConnectionsByTmProjectIdAsync(createDefectCmd.TmProjectId)).ToList();
        
        if (!qtestConnections.Any())
        {
            return BackgroundTaskResult.Ok;
        }

        // Attachments are read before the try block, so a failure here propagates out of the task
        // without a Failed event.
        var attachments = await _defectAttachmentFacade.Service.GetAttachments(args.TmTestCaseLogId);

        // The description is converted before the event is mapped from the command, so both carry
        // the converted text.
        createDefectCmd.Description = _descriptionConverter.Convert(createDefectCmd.Description);

        // Single demands exactly one defect connection; two or more throw here, outside the try,
        // so no event is published.
        var connection = qtestConnections.Single();
        // Only URLs of requirements on this connection are kept: three linked requirements, one of
        // them on another connection, yield two URLs.
        var qTestRequirementUrls = (await requirementService.GetQtestRequirementsByTmRequirementIdsAsync(createDefectCmd.LinkedTmRequirements))
            .Where(r => r.ConnectionId == connection.Id)
            .Select(r => r.QtestRequirementUrl)
            .ToArray();

        // Mapped before the try so the finally block always has an event to publish, carrying
        // Success with the qTest key and URL, or Failed.
        var connectorDefectSynced = _mapper.Map<ConnectorDefectSynced>(createDefectCmd);
        try
        {
            var qTestProjectId = connection.ProjectId;
            var client = clientFactory.CreateClient(_mapper.Map<QtestConfiguration>(connection));
            var qtestDefect = new DefectDto() { Properties = new List<PropertyDto>() };
            // The defect type id from the connection is passed as text, since every property value
            // is a string.
            await PopulateDefectProperties(client, qTestProjectId, (createDefectCmd.Name, createDefectCmd.Description, $"{connection.DefectType.Id}"), qtestDefect);
            var defectFromQtest = await client.CreateDefect(qTestProjectId, qtestDefect);
            connectorDefectSynced.SyncStatus = SyncStatus.Success;
            connectorDefectSynced.Key = defectFromQtest.Pid;
            connectorDefectSynced.ExternalUrl = defectFromQtest.WebUrl;

            // Attachment and comment failures are logged inside their helpers, so they never turn
            // an already created defect into a Failed event.
            await UploadAttachments(client, qTestProjectId, defectFromQtest.Id, attachments);

            await AddRelatedRequirementsInComment(client, qTestProjectId, defectFromQtest.Id, qTestRequirementUrls);

        }
        catch (Exception e)
        {
            _logger.LogWarning(e, $"Create Qtest defect {createDefectCmd} failed.");
            connectorDefectSynced.SyncStatus = SyncStatus.Failed;
        }
        finally
        {
            // Published whether creation succeeded or failed, once execution has entered the try
            // block.
            await _simpleServiceBus.Publish(connectorDefectSynced);
        }

        return BackgroundTaskResult.Ok;
    }

    /// <summary>
    /// Matches the project's defect fields by label, so the values land on whatever field ids this
    /// project uses for Summary, Description and Type.
    /// </summary>
    private async Task PopulateDefectProperties(IQtestApiClient client, int qtestProjectId, (string defectName, string defectDescription, string defectTypeId) propertyValues, DefectDto qtestDefect)
    {
        var fields = await client.GetProjectFields(qtestProjectId, "defects");
        qtestDefect.Properties.Add(CreatePropertyFromField(fields, "Summary", propertyValues.defectName));
        qtestDefect.Properties.Add(CreatePropertyFromField(fields, "Description", propertyValues.defectDescription));
        qtestDefect.Properties.Add(CreatePropertyFromField(fields, "Type", propertyValues.defectTypeId));
    }

    /// <summary>
    /// Takes the first field whose label matches exactly and returns null when no field has that
    /// label.
    /// </summary>
    private PropertyDto CreatePropertyFromField(IEnumerable<FieldDto> fields, string fieldName, string value) => fields.FirstOrDefault(x => x.Label == fieldName) is { } field ? new PropertyDto
    {
        FieldId = field.Id,
        FieldValue = value
    } : null;

    /// <summary>
    /// Each attachment is decoded from base64 and sent on its own; a failed upload is logged and
    /// the loop moves on to the next one.
    /// </summary>
    private async Task UploadAttachments(IQtestApiClient client, int qTestProjectId, int qTestDefectId, IEnumerable<AttachmentContentDto> attachments)
    {
        foreach (var attachment in attachments)
        {
            try
            {
                await client.AddAttachmentAsync(qTestProjectId, "defects", qTestDefectId, attachment.FileName, Convert.FromBase64String(attachment.Base64), attachment.ContentType);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, $"Upload attachment to qTest defect failed, qTestDefectId={qTestDefectId}, fileName={attachment.FileName}");
            }
        }
    }

    /// <summary>
    /// Does nothing for an empty list; otherwise posts one comment, and a failure is logged rather
    /// than thrown.
    /// </summary>
    private async Task AddRelatedRequirementsInComment(IQtestApiClient client, int qTestProjectId, int qTestDefectId,IEnumerable<string> qTestReqUrls)
    {
        if (!qTestReqUrls.Any())
        {
            return;
        }
        var comment = new CommentDto
        {
            Content = PrepareRelatedRequirements(qTestReqUrls)
        };

        try
        {
            await client.AddCommentToDefectAsync(qTestProjectId, qTestDefectId, comment);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, $"Linking defect to requirement failed, qTestDefectId={qTestDefectId}, requirementIds={qTestReqUrls}");
        }
    }

    /// <summary>
    /// Numbers the URLs from 1 under a heading: for URLs a and b it returns the heading, a newline,
    /// then "1. a" and "2. b", each followed by a newline.
    /// </summary>
    private string PrepareRelatedRequirements(IEnumerable<string> qTestReqUrls)
    {
        var sb = new System.Text.StringBuilder("Affected Requirements");
        sb.Append(Environment.NewLine);
        var count = 1;
        foreach (var req in qTestReqUrls)
        {
            sb.Append($"{count++}. {req}{Environment.NewLine}");
        }

        return sb.ToString();
    }
}
