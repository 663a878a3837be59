/*
 * Finds SAP change-impact attachments on a test case execution in Orchestrator, downloads each one
 * as text, and publishes it as a SapChangeImpactPayload event on the service bus. The public entry
 * point wraps the internal flow in a catch-all. The flow loads the test set execution to get its
 * folder keys, lists the execution's attachments, and keeps those carrying every configured tag.
 * It then downloads each one under a size limit, skips empty results and publishes the rest one at
 * a time. The tags and size limit come from ChangeImpactAnalysisConfiguration.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.ImpactAnalysis.Abstractions.Events;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

public class ChangeImpactPayloadFinderService : IChangeImpactPayloadFinderService
{
    private readonly ILogger<ChangeImpactPayloadFinderService> _logger;
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly ITestSetExecutionService _testSetExecutionService;
    private readonly IOrchestratorRestService _orchestratorRestService;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly ChangeImpactAnalysisConfiguration _changeImpactAnalysisConfiguration;

    public ChangeImpactPayloadFinderService(
        ILogger<ChangeImpactPayloadFinderService> logger,
        ISimpleServiceBus simpleServiceBus,
        ITestSetExecutionService testSetExecutionService,
        IOrchestratorRestService orchestratorRestService,
        IOperationContextAccessor operationContextAccessor,
        IOptions<ChangeImpactAnalysisConfiguration> changeImpactAnalysisConfiguration)
    {
        _logger = logger;
        _simpleServiceBus = simpleServiceBus;
        _testSetExecutionService = testSetExecutionService;
        _orchestratorRestService = orchestratorRestService;
        _operationContextAccessor = operationContextAccessor;
        // Only the options argument is null-checked; a missing Value also throws here.
        _changeImpactAnalysisConfiguration = changeImpactAnalysisConfiguration?.Value ?? throw new ArgumentNullException(nameof(changeImpactAnalysisConfiguration));
    }

    /// <summary>
    /// Any exception is logged and swallowed, so callers always see a completed task even when
    /// nothing was published.
    /// </summary>
    public async Task StartSapChangeImpactAnalysisAsync(Guid projectId, Guid testCaseId, Guid testSetExecutionId, long testCaseExecutionId)
    {
        try
        {
            await StartSapChangeImpactAnalysisInternalAsync(projectId, testCaseId, testSetExecutionId, testCaseExecutionId);
        }
        catch (Exception e)
        {
            _logger.LogError("Error occurred while processing SAP Change Impacts: " + e.Message, e);
        }
    }

    private async Task StartSapChangeImpactAnalysisInternalAsync(Guid projectId, Guid testCaseId, Guid testSetExecutionId, long testCaseExecutionId)
    {
        var testSetExecution = await _testSetExecutionService.GetByIdAsync(testSetExecutionId);
        // The same folder keys scope both the attachment listing and every download below.
        var attachmentIds = await GetChangeImpactsAttachmentIdsFromOrchestratorAsync(testCaseExecutionId, testSetExecution.Folder.FolderKeys());
        if (attachmentIds.Any())
        {
            _logger.LogInformation("SAP Change Impact attachment found: " + string.Join(",", attachmentIds));

            // Attachments are processed one after another. An exception other than a download HTTP
            // error, such as a failed publish, ends the loop, and the remaining attachments are
            // not published.
            foreach (var attachmentId in attachmentIds)
            {
                var payload = await GetTestCaseExecutionAttachmentAsStringAsync(attachmentId, testSetExecution.Folder.FolderKeys());
                // The payload is null when the download failed, the stream was null or the size
                // limit was exceeded. Blank text is skipped as well.
                if (string.IsNullOrWhiteSpace(payload))
                    continue;

                var payloadMessage = new SapChangeImpactPayload
                {
                    TestCaseId = testCaseId,
                    ProjectId = projectId,
                    Payload = payload
                }.UseEventContext(_operationContextAccessor);

                await _simpleServiceBus.Publish(payloadMessage);
            }
        }
    }

    /// <summary>
    /// An attachment matches only if it contains all of the configured tags, compared in lower
    /// case; extra tags are allowed. With configured tags ["SAP","Impact"], the tags
    /// ["impact","sap","json"] match, but ["sap"] does not. Untagged attachments never match, and
    /// an empty configured list matches any tagged attachment. ToList materializes the result, so
    /// the caller's Any and foreach do not run the query twice.
    /// </summary>
    private async Task<IEnumerable<long>> GetChangeImpactsAttachmentIdsFromOrchestratorAsync(long testCaseExecutionId, FolderKeysDto? folderKeys = null)
    {
        var testCaseExecutionAttachments = await _orchestratorRestService.GetTestCaseExecutionAttachmentsAsync(
            testCaseExecutionId,
            folderKeys);

        var sapImpactAttachmentTags = _changeImpactAnalysisConfiguration.SapConfiguration.ImpactAttachmentTags;
        var impactJsonAttachmentIds = testCaseExecutionAttachments
            .Where(a =>
            {
                if (a.Tags == null || !a.Tags.Any()) return false;

                var attachmentTags = a.Tags.Select(t => t.ToLower());
                return sapImpactAttachmentTags.All(expectedTag => attachmentTags.Contains(expectedTag.ToLower()));
            })
            .Select(a => a.Id)
            .ToList();
        return impactJsonAttachmentIds;
    }

    /// <summary>
    /// Only HttpClientApiException is caught, logged and turned into null; any other exception
    /// propagates to the caller's loop.
    /// </summary>
    private async Task<string?> GetTestCaseExecutionAttachmentAsStringAsync(long testCaseExecutionAttachmentId, FolderKeysDto? folderKeys = null)
    {
        try
        {
            (var payloadStream, _, _) = await _orchestratorRestService.GetTestCaseExecutionAttachmentAsStreamByAttachmentIdAsync(testCaseExecutionAttachmentId, folderKeys);
            return await ConvertToStringAsync(payloadStream, testCaseExecutionAttachmentId);
        }
        catch (HttpClientApiException e)
        {
            _logger.LogError($"Orchestrator Attachment download failed, testCaseExecutionAttachmentId = {testCaseExecutionAttachmentId}. Reason {e.Message}", e);
        }

        return null;
    }

    /// <summary>
    /// The limit is passed to ToStringAsync as MaxSizeInKB. When that reports the stream as too
    /// big, the partial text is discarded and null is returned, so oversized attachments are never
    /// published.
    /// </summary>
    private async Task<string?> ConvertToStringAsync(Stream? payloadStream, long testCaseExecutionAttachmentId)
    {
        if (payloadStream == null)
        {
            return null;
        }

        (string payload, bool isStreamTooBig) = await payloadStream.ToStringAsync(_changeImpactAnalysisConfiguration.SapConfiguration.MaxSizeInKB);
        
        if (isStreamTooBig)
        {
            _logger.LogError($"Attachment size exceeds the limit {_changeImpactAnalysisConfiguration.SapConfiguration.MaxSizeInKB}. testCaseExecutionAttachmentId = {testCaseExecutionAttachmentId}.");
        }

        return isStreamTooBig ? null : payload;
    }
}
