/*
 * Serves test case log reads and related operations: loading a log with optional assertions,
 * collecting its robot logs, exporting them as a file or as a generated attachment with a download
 * URL, and reordering logs within an execution. Both robot-log methods load the log first and
 * share GetRobotLogsInternalAsync. That helper returns logs only for automated executions, taking
 * them from stored artifacts or from Orchestrator, and sorts them by timestamp. The constructor
 * sets every field, and no method changes them afterwards.
 */
using AutoMapper;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Services;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Helper;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public class TestCaseLogFacade : ITestCaseLogFacade
{
    /// <summary>
    /// {0} is the project id and {1} is the attachment id; the formatted path is appended to the
    /// backend absolute URL.
    /// </summary>
    private const string AttachmentDownloadEndpoint =
        "/api/v2/{0}/attachments/testcaselog/{1}/download";

    private readonly Abstractions.ServiceInterfaces.ITestCaseLogService _testCaseLogService;
    private readonly ITestCaseLogArtifactsService _testCaseLogArtifactsService;
    private readonly IMapper _mapper;
    private readonly ITestExecutionService _testExecutionService;
    private readonly IServiceProxy<IOrchestratorSharedService>
        _orchestratorServiceProxy;
    private readonly IAttachmentService _attachmentService;
    private readonly IApplicationRoutingService _applicationRoutingService;
    private readonly StorageConfiguration _storageConfiguration;

    public TestCaseLogFacade(Abstractions.ServiceInterfaces.ITestCaseLogService testCaseLogService,
        ITestCaseLogArtifactsService testCaseLogArtifactsService,
        IMapper mapper,
        ITestExecutionService testExecutionService,
        IServiceProxy<IOrchestratorSharedService> orchestratorServiceProxy,
        IAttachmentService attachmentService,
        IApplicationRoutingService applicationRoutingService,
        IOptions<StorageConfiguration> storageConfigurationOptions)
    {
        _testCaseLogService = testCaseLogService;
        _testCaseLogArtifactsService = testCaseLogArtifactsService;
        _mapper = mapper;
        _testExecutionService = testExecutionService;
        _orchestratorServiceProxy = orchestratorServiceProxy;
        _attachmentService = attachmentService;
        _applicationRoutingService = applicationRoutingService;
        // The storage options value is read once here and kept for the lifetime of this instance.
        _storageConfiguration = storageConfigurationOptions.Value;
    }

    public async Task<TestCaseLogWithAssertionsDto> GetTestCaseLogByIdWithAssertionsAsync(
        Guid id, bool includeAssertions)
    {
        TestCaseLogDto tcl = await _testCaseLogService.GetByIdAsync(id, true);
        TestCaseLogWithAssertionsDto log = _mapper.Map<TestCaseLogWithAssertionsDto>(tcl);

        // Assertions need a separate artifacts call, so it is made only when the caller asks for
        // them.
        if (includeAssertions)
        {
            log.Assertions = await _testCaseLogArtifactsService.GetAssertionsByTestCaseLogIdAsync(id);
        }

        return log;
    }

    public async Task<CustomFileDto> GetRobotLogFileByTestCaseLogIdAsync(Guid testCaseLogId)
    {
        var tcLog = await GetTestCaseLogByIdAsync(testCaseLogId);

        // For a manual log the helper returns an empty sequence, so the export helper receives no
        // entries rather than null.
        var robotLogs = await GetRobotLogsInternalAsync(tcLog);

        return DataExportHelper.CreateLogFileFromRobotLogDto(robotLogs);
    }
    
    public async Task<AttachmentWithExpirationInfoDto>
        GetRobotLogsInfoByTestCaseLogIdAsync(Guid testCaseLogId)
    {
        // These defaults are what the caller gets when there are no robot logs: empty name and
        // URL, zero size and null expiry.
        var fileName = string.Empty;
        var fileSize = 0L;
        var downloadUrl = string.Empty;
        var testCaseLog = await GetTestCaseLogByIdAsync(testCaseLogId);

        IEnumerable<RobotLogsDto> robotLogs = await GetRobotLogsInternalAsync(testCaseLog);

        DateTime? expirationTime = null;

        // An attachment is stored only for a non-empty set of logs, so an empty log set creates
        // nothing.
        if (robotLogs?.Any() == true)
        {
            var formattedRobotLogs = DataExportHelper.FormatRobotLogs(robotLogs);

            using Stream robotLogsStream = formattedRobotLogs.ToStream();
            // The stream declared above is disposed at the end of this block, after the awaited
            // upload has finished with it.
            fileName = "robot-logs.log";
            // For example, an expiration setting of 7 days stamps the attachment with the current
            // UTC time plus 7 days.
            expirationTime = DateTime.UtcNow.AddDays(
                _storageConfiguration.RobotLogAttachmentExpirationInDays);

            // The attachment is generated, hidden and owned by the test case log, and its size is
            // taken from the stream length.
            var createAttachment = new CreateAttachment
            {
                AttachmentSource = AttachmentSource.Generated,
                ExpirationTimestamp = expirationTime,
                FileName = fileName,
                IsHidden = true,
                FileSize = robotLogsStream.Length,
                ObjectId = testCaseLogId,
                ObjectType = ObjectType.TestCaseLog,
                Stream = robotLogsStream,
            };

            var robotLogAttachment = await _attachmentService.HandleStreamAsync(createAttachment);
            // The reported size comes from the stored attachment, not from the local stream.
            fileSize = robotLogAttachment.FileSize;
            downloadUrl = _applicationRoutingService.GetBackendAbsoluteUrl() + string.Format(
                    CultureInfo.InvariantCulture,
                    AttachmentDownloadEndpoint,
                    testCaseLog.ProjectId,
                    robotLogAttachment.Id);
        }

        return new AttachmentWithExpirationInfoDto
        {
            ExpirationTimestamp = expirationTime,
            FileName = fileName,
            FileSize = fileSize,
            DownloadUrl = downloadUrl,
        };
    }

    public async Task UpdateExecutionOrderAsync(Guid testExecutionId, List<Guid> testCaseLogIds)
    {
        // Order numbers are 1-based list positions; for example, [A, B, C] becomes A→1, B→2 and
        // C→3. A duplicate id makes ToDictionary throw before the service is called.
        var testCaseLogIdAndOrderMap = testCaseLogIds
            .Select((guid, index) => new
            {
                Guid = guid,
                Index = index + 1,
            })
            .ToDictionary(x => x.Guid, x => x.Index);

        await _testCaseLogService.UpdateExecutionOrderAsync(
            testExecutionId,
            testCaseLogIdAndOrderMap);
    }

    public async Task<IEnumerable<TestCaseLogForOrderingDto>> GetTestCaseLogsForOrderingAsync(
        Guid testExecutionId)
    {
        var testCaseLogsDto = await _testCaseLogService.GetTestCaseLogsForReOrdering(testExecutionId);

        // Exactly 300 logs are allowed and 301 are rejected. Count() may enumerate the sequence,
        // and that same sequence is then returned.
        if (testCaseLogsDto.Count() > 300)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.Unknown,
                string.Format(CultureInfo.InvariantCulture,
                    ErrorCodes.EnforceOrderedExecution_TestCaseLog_GreaterThanAllowedValue, 300));
        }

        return testCaseLogsDto;
    }

    private async Task<IEnumerable<RobotLogsDto>> GetRobotLogsInternalAsync(
        TestCaseLogDto tcLog)
    {
        // Starting from an empty sequence means non-automated logs return no entries instead of
        // null.
        IEnumerable<RobotLogsDto> robotLogs = [];
        if (tcLog.ExecutionType == ExecutionType.Automated)
        {
            var testExecution =
                await _testExecutionService.GetByIdAsync(tcLog.TestExecutionId);

            // Studio executions read robot logs from stored artifacts. Every other source queries
            // Orchestrator by test case id, execution id and trimmed variation id; a null
            // variation id stays null.
            if (testExecution.Source == Source.Studio)
            {
                robotLogs = await _testCaseLogArtifactsService.GetRobotLogsByTestCaseLogIdAsync(tcLog.Id);
            }
            else
            {
                var robotLogApiDtos = await _orchestratorServiceProxy.Service
                    .GetRobotLogsByTestCaseLogAsync<RobotLogApiDto>(
                        tcLog.TestCaseId, tcLog.TestExecutionId, tcLog.VariationId?.Trim());

                robotLogs = _mapper.Map<IEnumerable<RobotLogsDto>>(robotLogApiDtos);
            }
        }

        // Both sources are sorted ascending by timestamp. OrderBy is stable, so entries with equal
        // timestamps keep their source order, and the sort is deferred until the caller
        // enumerates.
        return robotLogs.OrderBy(x => x.TimeStamp);
    }

    /// <summary>
    /// The log is always loaded with the same true flag used by
    /// GetTestCaseLogByIdWithAssertionsAsync.
    /// </summary>
    private Task<TestCaseLogDto> GetTestCaseLogByIdAsync(Guid testCaseLogId)
    {
        return _testCaseLogService.GetByIdAsync(testCaseLogId, true);
    }
}
