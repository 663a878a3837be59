/*
 * Connects the local test management store with a remote Orchestrator REST service. It starts
 * remote test set runs after recording a local test execution, links remote test sets to projects,
 * and fetches logs, assertions, screenshots, attachments and coverage for stored test case logs.
 * Polling runs under a per-tenant named synchronizer and pages through remote test set executions
 * with one shared OrchestratorExecutionSyncContext, whose caches last for one pass. Each test set
 * execution is synced by paging its test case executions, creating or reusing local test
 * executions per project, and then publishing events, triggering detail sync or sending finish
 * commands.
 */
using System.Collections.Immutable;
using System.Threading;
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Mapping;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Synchronization;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using UiPath.TestManagementHub.Orchestrator.Abstractions.RequestModels;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.Orchestrator.Api;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.Orchestrator.BackgroundTasks;
using UiPath.TestManagementHub.Orchestrator.Domain;
using UiPath.TestManagementHub.Orchestrator.Extensions;
using UiPath.TestManagementHub.SignalR.Abstractions.SignalREvents;
using UiPath.TestManagementHub.SignalR.EventHandlers;
using UiPath.TestManagementHub.SimpleServiceBus;
using System.Net;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Extensions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using CreateTestExecution = UiPath.TestManagementHub.Orchestrator.Abstractions.Commands.CreateTestExecution;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

public partial class OrchestratorFacade : IOrchestratorFacade, IOrchestratorSharedService
{
    /// <summary>
    /// Page size for both the test set execution poll and the per-set test case execution poll. A
    /// page with fewer items than this ends the loop, so 100 items fetch another page and 37 items
    /// stop it.
    /// </summary>
    private const int PollingPageSize = 100;
    /// <summary>
    /// Minimum major API version for AreTestSetsEnabledAsync to report test sets as enabled. A
    /// reported "11.0" or "12.3" passes, while "10.9" does not.
    /// </summary>
    private const int OrchestratorMinTestSetLinkApiVersion = 11;

    private readonly ILogger<OrchestratorFacade> _logger;
    private readonly IOrchestratorRestService _orchestratorRestService;
    private readonly IMapper _mapper;
    private readonly ISimpleServiceBus _simpleServiceBus;
    private readonly IFolderFacade _folderFacade;
    private readonly ITenantSynchronizationStatusService _tenantSynchronizationStatusService;
    private readonly ITestSetExecutionService _testSetExecutionService;
    private readonly ITestSetExecutionFacade _testSetExecutionFacade;
    private readonly ITestCaseExecutionFacade _testCaseExecutionFacade;
    private readonly ITestCaseExecutionService _testCaseExecutionService;
    private readonly ITestCaseFacade _testCaseFacade;
    private readonly ITestCaseLogFacade _testCaseLogFacade;
    private readonly ITestExecutionService _testExecutionService;
    private readonly ILinkedTestSetService _linkedTestSetService;
    private readonly ILinkedTestSetFacade _linkedTestSetFacade;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IProjectStatusProvider _projectStatusProvider;
    /// <summary>
    /// Holds the cached license status, keyed by tenant, and the cached S2S flag, so repeated
    /// checks avoid remote calls.
    /// </summary>
    private readonly IOrchestratorCache _cache;
    private readonly IReconciliationService _reconciliationService;
    private readonly OrchestratorConfiguration _configuration;
    private readonly IChangeImpactPayloadFinderService _changeImpactPayloadFinderService;
    /// <summary>
    /// Queues the background task that follows a re-execution when polling is enabled in
    /// configuration.
    /// </summary>
    private readonly IBackgroundTaskService<OrchestratorBackgroundTask> _backgroudTaskService;
    /// <summary>
    /// Provides named locks whose names include the tenant key. Two names are used: one for the
    /// test set poll and one for the test set execution poll.
    /// </summary>
    private readonly ISynchronizerFactory _synchronizerFactory;
    /// <summary>
    /// Creates short-lived scopes from which ITestSetService,
    /// IOrchestratorDataSynchronizationFacade, IFeatureFlagService and the unit of work are
    /// resolved for each call.
    /// </summary>
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly ISignalREventHandler _signalREventHandler;

    /// <summary>
    /// Falls back to CancellationToken.None when no operation context is present, so the locked
    /// polls then run without outside cancellation.
    /// </summary>
    private CancellationToken CancellationToken =>
        _operationContextAccessor.OperationContext?.CancellationToken ?? CancellationToken.None;

    public OrchestratorFacade(
        ILogger<OrchestratorFacade> logger,
        IOrchestratorRestService orchestratorRestService,
        IMapper mapper,
        ISimpleServiceBus simpleServiceBus,
        IFolderFacade folderFacade,
        ITestSetExecutionService testSetExecutionService,
        ITenantSynchronizationStatusService tenantSynchronizationStatusService,
        ITestSetExecutionFacade testSetExecutionFacade,
        ITestCaseExecutionFacade testCaseExecutionFacade,
        ITestCaseExecutionService testCaseExecutionService,
        ITestCaseFacade testCaseFacade,
        ITestCaseLogFacade testCaseLogFacade,
        ITestExecutionService testExecutionService,
        ILinkedTestSetService linkedTestSetService,
        ILinkedTestSetFacade linkedTestSetFacade,
        IOperationContextAccessor operationContextAccessor,
        IServiceProxy<IProjectStatusProvider> projectStatusProvider,
        ISynchronizerFactory synchronizerFactory,
        IOrchestratorCache cache,
        IReconciliationService reconciliationService,
        IOptions<OrchestratorConfiguration> configuration,
        IChangeImpactPayloadFinderService changeImpactPayloadFinderService,
        IBackgroundTaskService<OrchestratorBackgroundTask> backgroudTaskService,
        IServiceScopeFactory serviceScopeFactory,
        ISignalREventHandler signalREventHandler)
    {
        // Only some dependencies are null-checked. The folder, execution, linked test set,
        // synchronizer, reconciliation, change impact, background task and SignalR dependencies
        // are stored as given, so a null one only fails when it is first used.
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _orchestratorRestService = orchestratorRestService ?? throw new ArgumentNullException(nameof(orchestratorRestService));
        _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        _simpleServiceBus = simpleServiceBus ?? throw new ArgumentNullException(nameof(simpleServiceBus));
        _folderFacade = folderFacade;
        _tenantSynchronizationStatusService = tenantSynchronizationStatusService;
        _testSetExecutionService = testSetExecutionService ?? throw new ArgumentNullException(nameof(testSetExecutionService));
        _testSetExecutionFacade = testSetExecutionFacade;
        _testCaseExecutionFacade = testCaseExecutionFacade;
        _testCaseExecutionService = testCaseExecutionService;
        _testCaseFacade = testCaseFacade ?? throw new ArgumentNullException(nameof(testCaseFacade));
        _testCaseLogFacade = testCaseLogFacade ?? throw new ArgumentNullException(nameof(testCaseLogFacade));
        _testExecutionService = testExecutionService ?? throw new ArgumentNullException(nameof(testExecutionService));
        _linkedTestSetService = linkedTestSetService ?? throw new ArgumentNullException(nameof(linkedTestSetService));
        _linkedTestSetFacade = linkedTestSetFacade;
        _operationContextAccessor = operationContextAccessor ?? throw new ArgumentNullException(nameof(operationContextAccessor));
        // Stores the service behind the proxy, not the proxy. A null proxy or a null Service both
        // throw here.
        _projectStatusProvider = projectStatusProvider?.Service ?? throw new ArgumentNullException(nameof(projectStatusProvider));
        _synchronizerFactory = synchronizerFactory;
        _cache = cache ?? throw new ArgumentNullException(nameof(cache));
        _reconciliationService = reconciliationService;
        // The options Value is read once, so PollingEnabled and PollingTimeoutInSeconds keep their
        // construction-time values for this instance.
        _configuration = configuration?.Value ?? throw new ArgumentNullException(nameof(configuration));
        _changeImpactPayloadFinderService = changeImpactPayloadFinderService;
        _backgroudTaskService = backgroudTaskService;
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        _signalREventHandler = signalREventHandler;
    }
    /// <summary>
    /// Resolves a test case log (test case, test execution, variation) to its stored Orchestrator
    /// test case execution. It then reads the robot logs for that execution's job key within the
    /// folder of the owning test set execution. A log without an automation id yields an empty
    /// result, not an exception.
    /// </summary>
    public async Task<IEnumerable<T>> GetRobotLogsByTestCaseLogAsync<T>(Guid testCaseId, Guid testExecutionId, string variationId)
        where T : RobotLogDto
    {
        // With the default throwIfNotFound this throws when the test execution has no test set
        // execution, or when no matching test case execution exists. It returns null only when the
        // log or its automation id is missing.
        var testCaseExecution = await GetTestCaseExecutionByTestCaseLog(testCaseId, testExecutionId, variationId);
        if (testCaseExecution == null)
        {
            return Enumerable.Empty<T>();
        }
        var testSetExecution = await _testSetExecutionService.GetByIdAsync(testCaseExecution.TestSetExecutionId);
        var robotLogs = await _orchestratorRestService.GetRobotLogsAsync(testCaseExecution.JobKey, testSetExecution.Folder.FolderKeys());
        return _mapper.MapIfRequired<IEnumerable<T>>(robotLogs);
    }

    /// <summary>
    /// The status is cached per tenant key, so the factory runs only on a cache miss. Because of
    /// the &amp;&amp; short-circuit, HasTestAutomationLicense is called only when the feature is
    /// enabled; a disabled feature costs one remote call and caches false.
    /// </summary>
    public ValueTask<bool> HasTestAutomationLicense() => _cache.GetLicenseStatus(_operationContextAccessor.OperationContext.TenantKey, async () =>
    {
        var isFeatureEnabled = await _orchestratorRestService.IsTestAutomationEnabled();
        return isFeatureEnabled && await _orchestratorRestService.HasTestAutomationLicense();
    });

    /// <summary>
    /// Unlike the license check, no tenant key is passed to the cache here.
    /// </summary>
    public ValueTask<bool> IsS2SEnabledAsync() => _cache.IsS2SEnabledAsync(async () => await _orchestratorRestService.IsS2SEnabledAsync());

    /// <summary>
    /// An unknown user (a null DTO) counts as not an admin instead of raising an error.
    /// </summary>
    public async Task<bool> IsAdmin(string userKey)
    {
        var userDto = await _orchestratorRestService.GetUserByKey(userKey);
        return userDto?.IsAdmin() ?? false;
    }

    /// <summary>
    /// Returns the ids of the remote assertions flagged as having a screenshot. An empty result
    /// means either that the log has no automation id or that no assertion has a screenshot. A
    /// missing execution still throws, because the default throw flag is used.
    /// </summary>
    public async Task<IEnumerable<long>> GetAssertionIdsWithScreenshotByTestCaseLogAsync(Guid testCaseId, Guid testExecutionId, string variationId)
    {
        var testCaseExecutionIdAndFolderId =
            await GetTestCaseExecutionIdAndFolderKeysAsync(testCaseId, testExecutionId, variationId);
        if (testCaseExecutionIdAndFolderId == null)
        {
            return Enumerable.Empty<long>();
        }
        var testCaseAssertions = await _orchestratorRestService.GetTestCaseAssertionsAsync(testCaseExecutionIdAndFolderId.TestCaseExecutionId,
            testCaseExecutionIdAndFolderId.FolderKeys);

        // The LINQ query is deferred, so filtering runs when the caller enumerates the result, not
        // inside this method.
        var assertionIds = testCaseAssertions.Where(tca => tca.HasScreenshot).Select(tca => tca.Id);
        return assertionIds;
    }

    /// <summary>
    /// A null argument gives an empty list. The nullable result of
    /// GetTestCaseExecutionIdAndFolderKeysAsync can therefore be passed straight in.
    /// </summary>
    public async Task<IEnumerable<TestCaseAssertionDto>> GetAssertionsByTestCaseLogAsync(TestExecutionIdWithFolderKeysDto testExecutionInfo)
    {
        if (testExecutionInfo == null)
        {
            return Enumerable.Empty<TestCaseAssertionDto>();
        }
        
        var testCaseAssertions = await _orchestratorRestService.GetTestCaseAssertionsAsync(
            testExecutionInfo.TestCaseExecutionId,
            testExecutionInfo.FolderKeys);

        return testCaseAssertions;
    }

    /// <summary>
    /// Returns default(T), which is null for reference types, when the log has no automation. The
    /// Expand value from the request model is passed to the remote call, so requestModel must not
    /// be null.
    /// </summary>
    public async Task<T> GetOrchestratorTestCaseExecutionAsync<T>(
        Guid testCaseId,
        Guid testExecutionId,
        string variationId,
        OrchestratorTestCaseExecutionRequestModel requestModel)
    {
        var testExecutionIdWithFolderKeysDto = await GetTestCaseExecutionIdAndFolderKeysAsync(testCaseId,
            testExecutionId,
            variationId);
        if (testExecutionIdWithFolderKeysDto == null)
        {
            return default;
        }

        var orchtestCaseExecution = await _orchestratorRestService.GetTestCaseExecutionAsync(testExecutionIdWithFolderKeysDto.TestCaseExecutionId,
            testExecutionIdWithFolderKeysDto.FolderKeys,
            requestModel.Expand);

        // The remote DTO is converted to the caller's T by MapIfRequired.
        return _mapper.MapIfRequired<T>(orchtestCaseExecution);
    }

    /// <summary>
    /// Pairs the Orchestrator test case execution id with the folder keys of the test set execution
    /// that owns it. Passing false for the throw flag turns a missing test case execution into a
    /// null result. A missing test set execution for the test execution still throws.
    /// </summary>
    public async Task<TestExecutionIdWithFolderKeysDto> GetTestCaseExecutionIdAndFolderKeysAsync(Guid testCaseId,
        Guid testExecutionId,
        string variationId,
        bool throwIfTestCaseExecutionNotFound = true)
    {
        var testCaseExecution = await GetTestCaseExecutionByTestCaseLog(testCaseId,
            testExecutionId,
            variationId,
            throwIfTestCaseExecutionNotFound);
        if (testCaseExecution == null)
        {
            return null;
        }

        var testSetExecution = await _testSetExecutionService.GetByIdAsync(testCaseExecution.TestSetExecutionId);
        return new TestExecutionIdWithFolderKeysDto
        {
            TestCaseExecutionId = testCaseExecution.TestCaseExecutionId,
            FolderKeys = testSetExecution.Folder.FolderKeys()
        };
    }

    /// <summary>
    /// Looks up the remote test set execution id and folder for the local test execution, then
    /// streams the assertion screenshot from that folder. The third element of the remote tuple is
    /// discarded, so callers get only the stream and the content type.
    /// </summary>
    public async Task<(Stream,string)> GetScreenshotAsStreamByAssertionIdAsync(Guid testExecutionId, long testAssertionId)
    {
        var testSetExecutionIdWithFolderKeys =
            await _testSetExecutionService.GetOrchTestSetExecutionIdWithFolderAsync(testExecutionId);
        
        // A zero id is how GetOrchTestSetExecutionIdWithFolderAsync reports that no remote
        // execution is associated, so it becomes a not-found error for the screenshot.
        if (testSetExecutionIdWithFolderKeys.TestSetExecutionId == 0)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_Screenshot_Orchestrator, new KeyValuePair<string, object>("testAssertionId", testAssertionId));
        }

        var (stream, contentType, _) = await _orchestratorRestService.GetAssertionScreenshotAsStreamByAssertionIdAsync(testAssertionId, testSetExecutionIdWithFolderKeys.Folder);
        return (stream, contentType);
    }

    /// <summary>
    /// Works like the screenshot download, but for a test case execution attachment, and uses its
    /// own not-found error code.
    /// </summary>
    public async Task<(Stream, string)> GetTestCaseExecutionAttachmentAsStreamByAttachmentIdAsync(Guid testExecutionId, long testCaseExecutionAttachmentId)
    {
        var testSetExecutionIdWithFolderKeys =
            await _testSetExecutionService.GetOrchTestSetExecutionIdWithFolderAsync(testExecutionId);

        if (testSetExecutionIdWithFolderKeys.TestSetExecutionId == 0)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestCaseExecutionAttachment_Orchestrator,
                new KeyValuePair<string, object>("testCaseExecutionAttachmentId", testCaseExecutionAttachmentId));
        }

        var (stream, contentType, _) = await _orchestratorRestService.GetTestCaseExecutionAttachmentAsStreamByAttachmentIdAsync(testCaseExecutionAttachmentId, testSetExecutionIdWithFolderKeys.Folder);
        return (stream, contentType);
    }

    /// <summary>
    /// Async stream that makes one remote call per assertion id, and only as the consumer iterates.
    /// A failing call ends the stream after the earlier items have already been yielded.
    /// </summary>
    public async IAsyncEnumerable<AttachmentContentDto> GetScreenshotsByTestCaseLogAsync(List<long> assertionIds, FolderKeysDto folderKeys)
    {
        foreach (var assertionId in assertionIds)
        {
            var (content, contentType) = await _orchestratorRestService.GetAssertionScreenshotAsBase64ByAssertionIdAsync(assertionId, folderKeys);
            // An unknown content type falls back to the .jpg extension. Each file name gets a
            // fresh GUID, so a duplicated assertion id still produces distinct file names.
            var extension = MimeTypeMapper.GetExtensionFor(contentType) ?? ".jpg";

            yield return new AttachmentContentDto
            {
                FileName = $"screenshot_{Guid.NewGuid()}{extension}",
                ContentType = contentType,
                Base64 = content
            };
        }
    }

    /// <summary>
    /// When no remote execution is associated, this logs a warning and returns an empty list.
    /// ValidateActivityCoverage reads that as "no coverage", so re-execution is then allowed.
    /// </summary>
    public async Task<IEnumerable<WorkflowCoverageDto>> GetTestExecutionCoverageAsync(Guid testExecutionId)
    {
        var testSetExecutionIdWithFolderKeys = await _testSetExecutionService.GetOrchTestSetExecutionIdWithFolderAsync(testExecutionId);
        
        if (testSetExecutionIdWithFolderKeys.TestSetExecutionId == 0)
        {
            _logger.LogWarning("Activity Coverage: No TestSetExecutionId was found for id={testExecutionId}", testExecutionId);
            return Enumerable.Empty<WorkflowCoverageDto>();
        }
        var orchCoverageResult = await _orchestratorRestService.GetTestExecutionCoverageAsync(
            testSetExecutionIdWithFolderKeys.TestSetExecutionId, testSetExecutionIdWithFolderKeys.Folder);
        
        return orchCoverageResult;
    }

    /// <summary>
    /// Runs one automated test case by itself. It finds the package that contains the test case,
    /// takes the release for the package's latest version, and creates a new remote test set
    /// holding only that test case. It then records a local test execution and starts the remote
    /// run. Returns the local test execution id.
    /// </summary>
    public async Task<Guid> ExecuteTestCaseAsync(ExecuteTestCase executeTestCase)
    {
        // The test case is read only for its ProjectId, which becomes the project of the new test
        // execution.
        var testCase = await _testCaseFacade.GetByAutomationIdAsync(executeTestCase.AutomationId);
        // A 404 from the package lookup becomes the package-not-found error code. Other statuses
        // use the default mapping in HandleCreateAndExecuteTestSetExceptionAsync.
        var testPackageInfo = await HandleCreateAndExecuteTestSetExceptionAsync(async () =>
                await _orchestratorRestService.GetPackageInfoByTestCaseUniqueIdAsync(executeTestCase.AutomationId),
            new Dictionary<HttpStatusCode, string>
            {
                {HttpStatusCode.NotFound, ErrorCodes.ResponseError_TestManager_PackageNotFoundOnOrchestrator}
            });

        // Uses LatestVersion unless it is null, then LatestPrereleaseVersion. For example, a
        // package with only a prerelease published runs that prerelease.
        var testReleaseVersions = await _orchestratorRestService.GetReleasesForPackageVersionAsync(
            testPackageInfo.PackageIdentifier,
            testPackageInfo.LatestVersion ?? testPackageInfo.LatestPrereleaseVersion, true);
        // Single throws when no release or more than one release matches.
        // CreateAndExecuteTestSetExecutionAsync instead picks the release with the highest
        // ReleaseId.
        var testReleaseVersion = testReleaseVersions.Single();

        var buildTestSetRequestMessageDto = new BuildTestSetRequestMessageDto
        {
            ReleaseId = testReleaseVersion.ReleaseId,
            VersionNumber = testReleaseVersion.VersionNumber,
            TestCaseUniqueIds = new[] {executeTestCase.AutomationId}
        };

        // This call is not wrapped in the exception handler, so HTTP errors from creating the test
        // set reach the caller unmapped.
        var testSetId =
            await _orchestratorRestService.CreateTestSetForReleaseVersionAsync(
                testReleaseVersion.FolderId.FolderKeys(), buildTestSetRequestMessageDto);

        // ExecuteOnlySpecifiedTestCases limits the run to the listed test case. The caller's input
        // argument variations are passed through unchanged.
        var options = new TestSetExecutionOptionsDto
        {
            BatchExecutionKey = Guid.NewGuid(),
            TriggerType = ExecutionTriggerType.ExternalTool,
            TestCases = new List<TestCaseInfoDto>
            {
                new()
                {
                    UniqueId = executeTestCase.AutomationId, InputArgumentsVariations =
                        executeTestCase.InputArgumentsVariations
                }
            },
            ExecuteOnlySpecifiedTestCases = true
        };

        // The local record gets the same BatchExecutionKey as the start options. That key is the
        // only identifying value it shares with the remote run; Id stays 0 and Name stays empty.
        var testSetExecution = new OrchestratorTestSetExecutionDto
        {
            Id = 0,
            Name = string.Empty,
            BatchExecutionKey = options.BatchExecutionKey,
            TriggerType = options.TriggerType,
            StartTime = DateTime.UtcNow,
            Status = TestExecutionStatus.Pending
        };

        // No status map is passed, so any HTTP error from recording or starting goes through the
        // default status mapping.
        return await HandleCreateAndExecuteTestSetExceptionAsync(async () =>
            {
                return await InternalStartTestExecutionAsync(testCase.ProjectId,
                    null,
                    $"Automated - {testPackageInfo.PackageIdentifier} - {testReleaseVersion.VersionNumber}",
                    null,
                    testSetExecution,
                    options,
                    testReleaseVersion.FolderId.FolderKeys(),
                    testSetId.TestSetKeys()
                );
            }
        );
    }

    /// <summary>
    /// Returns start and end times from the stored test case execution. Once its status is final,
    /// the times are replaced by the remote job's times where the job returns them.
    /// </summary>
    public async Task<TestExecutionResultDto> GetTestCaseExecutionResultAsync(Guid testExecutionId,
        Guid automationId, string variationId)
    {
        var testSetExecutionId = await _testExecutionService.GetTestSetExecutionIdByIdAsync(testExecutionId);
        if (!testSetExecutionId.HasValue)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestExecution_Orchestrator,
                new KeyValuePair<string, object>("testExecutionId", testExecutionId));
        }

        var testSetExecution = await _testSetExecutionService.GetByIdAsync(testSetExecutionId.Value);
        if (testSetExecution == null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestSetExecution_Orchestrator,
                new KeyValuePair<string, object>("testSetExecutionId", testSetExecutionId));
        }

        var testCaseExecution =
            await _testCaseExecutionService.GetByUniqueIdTestSetExecutionIdVariationId(automationId,
                testSetExecutionId.Value, variationId);
        // An empty job key counts as not found, because there is no job whose times could be read.
        if (testCaseExecution == null || testCaseExecution.JobKey == Guid.Empty)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestCaseExecution_Orchestrator,
                new KeyValuePair<string, object>("testSetExecutionId", testSetExecutionId));
        }

        var startTime = testCaseExecution.StartTime;
        var endTime = testCaseExecution.EndTime;
        
        if (testCaseExecution.Status.IsFinal())
        {
            var jobResult = await _orchestratorRestService.GetJobByKeyAsync(testSetExecution.Folder.FolderKeys(),
                testCaseExecution.JobKey);
            // A null job, or a null time on the job, keeps the stored value. A job with only a
            // StartTime therefore still reports the stored EndTime.
            startTime = jobResult?.StartTime ?? startTime;
            endTime = jobResult?.EndTime ?? endTime;
        }
        
        var testExecutionResult = new TestExecutionResultDto()
        {
            StartTime = startTime,
            EndTime = endTime
        };

        return testExecutionResult;
    }

    /// <summary>
    /// Converts skip/top paging into a one-based page number. Skip 40 and Top 20 give ceil(2)+1 =
    /// 3; Skip 45 and Top 20 give ceil(2.25)+1 = 4.
    /// </summary>
    public async Task<PagingModelDto<T>> GetTestSetsAsync<T>(PagingSortingSearchRequestModel pagingQuery) where T : BaseTestSetDto
        {
            var testSets = await _orchestratorRestService.GetTestSetsAsync(pagingQuery);

            int page = (int) Math.Ceiling((double) pagingQuery.Skip / pagingQuery.Top) + 1;
            var results = _mapper.MapIfRequired<IEnumerable<T>>(testSets.Data);
            return new PagingModel<T>(testSets.TotalCount, pagingQuery.Top, page, results).AsPagingResponse();
        }

    /// <summary>
    /// Returns true at the first supported version whose major part is at least the minimum. Blank
    /// or unparsable entries are skipped. Version.TryParse needs at least major.minor, so a bare
    /// "11" does not parse and does not count.
    /// </summary>
    public async Task<bool> AreTestSetsEnabledAsync()
    {
        var supportedApiVersions = await _orchestratorRestService.GetSupportedApiVersionsAsync();

        foreach (var apiVersion in supportedApiVersions)
        {
            if (!string.IsNullOrWhiteSpace(apiVersion) && Version.TryParse(apiVersion, out var apiVersionParsed) &&
                apiVersionParsed.Major >= OrchestratorMinTestSetLinkApiVersion)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fetches the remote test set with the flag set to true, whose TestCases are then synced, and
    /// maps it into a create command for the given project. The local folder id replaces the remote
    /// one. After the link is stored, the test cases assigned to the remote set are synced onto it.
    /// </summary>
    public async Task<LinkedTestSetDto> LinkTestSetAsync(Guid projectId, long testSetId, long folderId)
    {
        var orchTestSet = await _orchestratorRestService.GetTestSetAsync(testSetId.TestSetKeys(),
            folderId.FolderKeys(), true);
        if (orchTestSet == null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestSet_Orchestrator);
        }

        var linkCmd = _mapper.Map<CreateLinkedTestSet>(orchTestSet).UseCommandContext(_operationContextAccessor);
        linkCmd.TmProjectId = projectId;
        // Creates the local folder for the remote folder id when none exists yet, so the link
        // always refers to a local folder row.
        linkCmd.FolderId = (await _folderFacade.GetOrUpsertFolderAsync(folderId)).Id;
        var linkedTestSet = await _linkedTestSetService.CreateAsync(linkCmd);
        await _linkedTestSetFacade.SynchronizeTestSetAssignedTestCasesAsync(linkedTestSet,
            orchTestSet?.TestCases);

        return linkedTestSet;
    }

    /// <summary>
    /// Builds the remote page address from the linked test set's remote TestSetId. An unknown link
    /// id gives a not-found error.
    /// </summary>
    public async Task<Uri> GetExternalTestSetUrlAsync(Guid linkId)
    {
        var linkedTestSet = await _linkedTestSetService.GetByIdAsync(linkId);
        if (linkedTestSet is null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestSetLink_Orchestrator, new KeyValuePair<string, object>("linkId", linkId));
        }
        return _orchestratorRestService.GetTestSetUri(linkedTestSet.TestSetId);
    }

    /// <summary>
    /// Starts a run of a linked remote test set, limited to the requested test cases that have
    /// automations. The run is recorded under the local test set and the command's id. Throws when
    /// the link is unknown or when none of the requested test cases is runnable.
    /// </summary>
    public async Task<Guid> StartExecuteExternalAsync(StartExecuteExternal command)
    {
        var linkedTestSet = await _linkedTestSetService.GetByIdAsync(command.ExternalTestSetId);
        if (linkedTestSet == null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_LinkedTestSet);
        }

        var runnableTestCases = await _testCaseFacade.GetTestCasesWithAutomationsAsync(command.ProjectId, command.TestCaseIds);
        if (!runnableTestCases.Any())
        {
            throw new CustomInvalidOperationException(
                ApplicationErrorCode.Orchestrator_GenericError,
                ErrorCodes.Validation_Orchestrator_ExecuteTestSetWithNoTestCasesAssigned,
                new KeyValuePair<string, object>("id", command.TestSetId));
        }

        var options = new TestSetExecutionOptionsDto
        {
            BatchExecutionKey = Guid.NewGuid(),
            TriggerType = ExecutionTriggerType.ExternalTool,
            TestCases = runnableTestCases.Select(tc => new TestCaseInfoDto {UniqueId = tc.AutomationId!.Value})
                .ToArray(),
            ExecuteOnlySpecifiedTestCases = true
        };

        var testSetExecution = new OrchestratorTestSetExecutionDto
        {
            Id = 0,
            Name = string.Empty,
            BatchExecutionKey = options.BatchExecutionKey,
            TriggerType = options.TriggerType,
            StartTime = DateTime.UtcNow,
            Status = TestExecutionStatus.Pending
        };

        return await HandleCreateAndExecuteTestSetExceptionAsync(async () =>
            {
                // command.Id becomes the id of the local test execution, and
                // linkedTestSet.TmTestSetId ties it to the local test set.
                return await InternalStartTestExecutionAsync(command.ProjectId,
                    linkedTestSet.TmTestSetId,
                    linkedTestSet.Name,
                    command.Id,
                    testSetExecution,
                    options,
                    linkedTestSet.Folder.FolderKeys(),
                    linkedTestSet.TestSetKeys()
                );
            }
        );
    }

    public async Task DeleteExternalTestSetAsync(DeleteExternalTestSet command)
    {
        // Only the local link is deleted here; no remote call is made.
        var deleteCmd = _mapper.Map<DeleteLinkedTestSet>(command).UseCommandContext(_operationContextAccessor);
        await _linkedTestSetService.DeleteAsync(deleteCmd);
    }

    /// <summary>
    /// Builds a new remote test set from the given test cases, then records the local execution and
    /// starts the remote run. If recording or starting raises an HTTP error, the cleanup delegate
    /// deletes the freshly created remote test set before the error is mapped. A 404 maps to the
    /// generic execute error.
    /// </summary>
    public async Task CreateAndExecuteTestSetAsync(CreateAndExecuteTestSet command)
    {
        // getting test package info: release version(s) and folder
        var (testSetExecution, options, folderKeysDto, testSetKeysDto, testSetId) =
            await CreateAndExecuteTestSetExecutionAsync(command.TestCases, command.EnforceExecutionOrder,
                command.EnableCoverage);

        await HandleCreateAndExecuteTestSetExceptionAsync(async () =>
            {
                return await InternalStartTestExecutionAsync(command.ProjectId,
                    command.TestSetId,
                    command.TestSetName,
                    command.ExecutionId,
                    testSetExecution,
                    options,
                    folderKeysDto,
                    testSetKeysDto
                );
            }, new Dictionary<HttpStatusCode, string>
            {
                {HttpStatusCode.NotFound, ErrorCodes.ResponseError_TestManager_GenericExecuteTestSetOnOrchestrator}
            }, () =>
            {
                // The delete task is discarded, not awaited. Error mapping continues at once, and
                // the delete's own outcome is not observed here.
                _ = _orchestratorRestService.DeleteTestSetAsync(folderKeysDto, testSetId);
            }
        );
    }

    /// <summary>
    /// Re-runs selected test case executions of an existing test execution. It is refused when
    /// activity coverage exists for the execution. On success, when polling is enabled, a
    /// background sync task is queued for the test set execution and batch key, with the current
    /// correlation id, the tenant and a 600 second timeout.
    /// </summary>
    public async Task StartReExecutionAsync(StartReExecution command)
    {
        await ValidateActivityCoverage(command);

        var testSetExecutionId = await _testExecutionService.GetTestSetExecutionIdByIdAsync(command.TestExecutionId);

        // Without a stored test set execution there is nothing to re-run remotely, so the request
        // is rejected with the no-associated-automation error.
        if (testSetExecutionId.HasValue)
        {
            var testSetExecution = await ReExecuteTestCaseExecutions(command, testSetExecutionId.Value);

            if(_configuration.PollingEnabled)
            {
                await _backgroudTaskService.EnqueueAsync<ReExecutionSyncBackgroundTaskHandler>(new ReExecutionSyncBackgroundTaskHandlerArgs()
                    {
                        TestSetExecutionId = testSetExecutionId.Value, BatchExecutionKey = testSetExecution.BatchExecutionKey
                    },
                    new BackgroundTaskOptions
                    {
                        CorrelationId = _operationContextAccessor.OperationContext.CorrelationId,
                        TenantId = _operationContextAccessor.OperationContext.TenantKey,
                        Timeout = TimeSpan.FromSeconds(600)
                    });
            }
        }
        else
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.GenericError,
                ErrorCodes.Validation_TestManagement_TestCaseReExecution_No_Associated_Automation,
                new KeyValuePair<string, object>("id", command.TestExecutionId));
        }
    }

    /// <summary>
    /// Uses the same tenant lock as PollTestSetsLockedAsync. The only difference is that
    /// duplicate-key conflicts are skipped instead of rethrown.
    /// </summary>
    public async Task ReconcileTestSetsLockedAsync()
    {
        await PollTestSetsLockedAsync(reconcile: true);
    }

    public async Task PollTestSetsLockedAsync()
    {
        await PollTestSetsLockedAsync(reconcile: false);
    }

    /// <summary>
    /// Uses the same synchronizer name as PollTestSetExecutionsLockedAsync, so both share one lock
    /// per tenant. Returns the id of the last execution that synced successfully, for the reconcile
    /// caller.
    /// </summary>
    public async Task<long?> ReconcileTestSetExecutionsLockedAsync()
    {
        var semaphore = _synchronizerFactory.GetSynchronizer("OrchestratorFacade_TestSetExecutions_" + _operationContextAccessor.OperationContext.TenantKey);
        return await semaphore.LockAsync(async ct => await PollTestSetExecutionsAsync(reconcile: true, ct), ct: CancellationToken);
    }

    public async Task PollTestSetExecutionsLockedAsync()
    {   
        var semaphore = _synchronizerFactory.GetSynchronizer("OrchestratorFacade_TestSetExecutions_" + _operationContextAccessor.OperationContext.TenantKey);
        // Same work as the reconcile variant, but without the reconciliation filter, and the last
        // successful id is discarded.
        await semaphore.LockAsync(async ct => await PollTestSetExecutionsAsync(reconcile: false, ct), ct: CancellationToken);
    }

    /// <summary>
    /// Reads the tenant's test set executions from its synchronization marker on, a page at a time,
    /// and syncs each one; after each page the marker moves past the executions that are complete.
    /// Returns the id of the last execution whose sync completed, null when none did.
    /// </summary>
    private async Task<long?> PollTestSetExecutionsAsync(bool reconcile, CancellationToken ct)
    {
        // A new context per pass, so its test case, project, test execution and linked test set
        // caches never outlive one poll.
        var orchestratorSyncContext = new OrchestratorExecutionSyncContext();
        var markerId = await _tenantSynchronizationStatusService.GetMarkerTestSetExecutionId();
        long? lastSuccessfulId = null;
        // The marker is the first incomplete execution, and a page holds the executions after the
        // id it is given, so the first page starts just before the marker.
        var lastId = markerId - 1;
        var polling = true;
        while (polling && !ct.IsCancellationRequested)
        {
            // Each request asks for up to one page of executions that come after lastId.
            var page = (await _orchestratorRestService.GetTestSetExecutionsAsync(lastId, PollingPageSize)).ToArray();
            if (page.Length == 0)
            {
                break;
            }

            foreach (var orchestratorTestSetExecution in page)
            {
                var folder = await _folderFacade.GetOrUpsertFolderAsync(orchestratorSyncContext, orchestratorTestSetExecution.FolderId);
                // A false result (not covered by reconciliation, a failed update, or an execution
                // still running) leaves lastSuccessfulId unchanged. Postponed and already-complete
                // executions return true and do move it.
                if (await SynchronizeTestSetExecutionAsync(orchestratorSyncContext, orchestratorTestSetExecution, folder, reconcile))
                {
                    lastSuccessfulId = orchestratorTestSetExecution.Id;
                }
            }

            var last = page[^1];
            // Passes the marker read before this page, plus the last item's batch key and id. The
            // marker is then read back, because the service decides where the marker actually
            // lands.
            await _tenantSynchronizationStatusService.UpdateMarkerTestSetExecutionWithinBatch(markerId, last.BatchExecutionKey, last.Id);
            markerId = await _tenantSynchronizationStatusService.GetMarkerTestSetExecutionId();
            lastId = last.Id;
            polling = page.Length == PollingPageSize;
        }

        return lastSuccessfulId;
    }

    public async Task<bool> SynchronizeReExecutionAsync(OrchestratorExecutionSyncContext orchestratorSyncContext, OrchestratorTestSetExecutionDto orchestratorTestSetExecution, FolderDto folder, bool isAutoCancelation = false)
    {
        return await SynchronizeTestSetExecutionAsync(orchestratorSyncContext, orchestratorTestSetExecution, folder, reconcile: false, isAutoCancelation: isAutoCancelation, reExecution: true);
    }

    /// <summary>
    /// Walks every linked test set for the tenant under the tenant's test set lock and refreshes
    /// each one from the remote side. Sets without a local test set are skipped. Errors other than
    /// a duplicate key during reconcile propagate and end the pass.
    /// </summary>
    internal async Task PollTestSetsLockedAsync(bool reconcile)
    {
        var semaphore = _synchronizerFactory.GetSynchronizer("OrchestratorFacade_TestSets_" + _operationContextAccessor.OperationContext.TenantKey);
        await semaphore.LockAsync(async ct =>
        {
            var linkedTestSets = await _linkedTestSetService.GetAllAsync();

            if (linkedTestSets.Count == 0)
            {
                return;
            }

            foreach (var linkedTestSet in linkedTestSets)
            {
                if (ct.IsCancellationRequested)
                {
                    break;
                }

                // An empty local test set id means there is no local test set to refresh, so the
                // set is skipped.
                if (linkedTestSet.TmTestSetId == Guid.Empty)
                {
                    continue;
                }

                try
                {
                    await UpdateTestSet(linkedTestSet);
                }
                catch (Exception ex) when (reconcile && ex.IsDuplicateKeyException())
                {
                    _logger.LogInformation("Update conflict when reconciling test sets. Skipping TestSet.");
                    continue;
                }

                var executionContext = BackgroundTaskExecutionContext.Current;
                // Inside a background task, the lease is extended by PollingTimeoutInSeconds after
                // each set. If the extension is refused, the loop stops. Outside a task, Current
                // is null and no extension is attempted.
                if (executionContext is not null && !await executionContext.TryExtendLeaseTimeAsync(TimeSpan.FromSeconds(_configuration.PollingTimeoutInSeconds), ct))
                {
                    break;
                }
            }
        }, ct: CancellationToken);
    }
    
    /// <summary>
    /// Prepares a remote run for a list of test cases. The package comes from the first test case,
    /// the release comes from the newest matching release, and a new remote test set is built with
    /// every given unique id. It returns the options and the local record to start, plus the raw
    /// test set id for cleanup.
    /// </summary>
    private async Task<(OrchestratorTestSetExecutionDto testSetExecution, TestSetExecutionOptionsDto options, FolderKeysDto folderKeysDto, TestSetKeysDto testSetKeysDto, long testSetId)>
        CreateAndExecuteTestSetExecutionAsync(IEnumerable<TestCaseExecutionInfoDto> testCases, bool enforceExecutionOrder, bool? enableCoverage = false)
    {
        // An empty test case list makes First throw InvalidOperationException. The handler catches
        // only HTTP and Orchestrator execution exceptions, so that error reaches the caller
        // unmapped.
        var packageInfo = await HandleCreateAndExecuteTestSetExceptionAsync(async () =>
                await _orchestratorRestService.GetPackageInfoByTestCaseUniqueIdAsync(testCases.First().UniqueId),
            new Dictionary<HttpStatusCode, string>
            {
                {HttpStatusCode.NotFound, ErrorCodes.ResponseError_TestManager_PackageNotFoundOnOrchestrator}
            });

        var releasesFromOrchestrator = await HandleCreateAndExecuteTestSetExceptionAsync(async () =>
                await _orchestratorRestService.GetReleasesForPackageVersionAsync(packageInfo.PackageIdentifier,
                    packageInfo.LatestVersion ?? packageInfo.LatestPrereleaseVersion, true),
            new Dictionary<HttpStatusCode, string>
            {
                {HttpStatusCode.NotFound, ErrorCodes.ResponseError_TestManager_CreateTestSetOnOrchestrator_Generic}
            });
        // Picks the release with the highest ReleaseId. An empty release list makes First throw.
        var latestRelease = releasesFromOrchestrator.OrderByDescending(release => release.ReleaseId).First();

        var buildTestSetRequestMessageDto = new BuildTestSetRequestMessageDto
        {
            ReleaseId = latestRelease.ReleaseId,
            VersionNumber = latestRelease.VersionNumber,
            TestCaseUniqueIds = testCases.Select(x => x.UniqueId),
            EnableCoverage = enableCoverage
        };

        var folderKeysDto = latestRelease.FolderId.FolderKeys();
        var testSetId = await HandleCreateAndExecuteTestSetExceptionAsync(async()=>
            
            {
                return await _orchestratorRestService.CreateTestSetForReleaseVersionAsync(folderKeysDto, buildTestSetRequestMessageDto);
            },
            new Dictionary<HttpStatusCode, string>
            {
                {HttpStatusCode.NotFound, ErrorCodes.ResponseError_TestManager_CreateTestSetOnOrchestrator_Generic}
            });

        var testSetKeysDto = testSetId.TestSetKeys();

        // Each test case carries its own execution order; EnforceExecutionOrder decides whether
        // the remote side must keep that order.
        var options = new TestSetExecutionOptionsDto
        {
            BatchExecutionKey = Guid.NewGuid(),
            TriggerType = ExecutionTriggerType.ExternalTool,
            TestCases = testCases.Select(x => new TestCaseInfoDto
                {UniqueId = x.UniqueId, ExecutionOrder = x.ExecutionOrder}),
            ExecuteOnlySpecifiedTestCases = true,
            EnforceExecutionOrder = enforceExecutionOrder
        };

        var testSetExecution = new OrchestratorTestSetExecutionDto
        {
            Id = 0,
            Name = string.Empty,
            BatchExecutionKey = options.BatchExecutionKey,
            TriggerType = ExecutionTriggerType.ExternalTool,
            StartTime = DateTime.UtcNow,
            Status = TestExecutionStatus.Pending
        };

        // The raw testSetId is returned alongside its keys so that CreateAndExecuteTestSetAsync
        // can delete the set if starting fails.
        return (testSetExecution, options, folderKeysDto, testSetKeysDto, testSetId);
    }

    /// <summary>
    /// Returns null when the log or its automation id is missing. Throws when the test execution
    /// has no test set execution. When the test case execution is missing, it throws or returns
    /// null depending on throwIfNotFound.
    /// </summary>
    private async Task<TestCaseExecutionDto> GetTestCaseExecutionByTestCaseLog(Guid testCaseId, Guid testExecutionId, string variationId, bool throwIfNotFound = true)
    {
        var testCaseLog = await _testCaseLogFacade.GetTestCaseLogByAllIds(testCaseId, testExecutionId, variationId);
        if (testCaseLog?.AutomationId == null)
        {
            return null;
        }

        var automationId = testCaseLog.AutomationId.Value;
        var testSetExecutionId = await _testExecutionService.GetTestSetExecutionIdByIdAsync(testExecutionId);
        if (!testSetExecutionId.HasValue)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestExecution_Orchestrator,
                new KeyValuePair<string, object>("testExecutionId", testExecutionId));
        }

        var testCaseExecution = await _testCaseExecutionService.GetByUniqueIdTestSetExecutionIdVariationId(automationId,
            testSetExecutionId.Value, variationId);
        if (testCaseExecution == null && throwIfNotFound)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestCaseLog_Orchestrator,
                new Dictionary<string, object>
                {
                    { "automationId", automationId },
                    { "testSetExecutionId", testSetExecutionId.Value },
                    { "variationId", variationId }
                });
        }

        return testCaseExecution;
    }

    /// <summary>
    /// Refreshes one linked test set from its remote copy. A remote set that is gone has its
    /// assigned test cases cleared and is marked deleted. Otherwise the link and the local test set
    /// are updated, but only when the remote set is newer or HasChanged finds a difference.
    /// </summary>
    private async Task UpdateTestSet(LinkedTestSetWithFolderDto linkedTestSet)
    {
        var orchTestSet = await _orchestratorRestService.GetTestSetAsync(linkedTestSet.TestSetKeys(),
            linkedTestSet.Folder.FolderKeys(), false);
        if (orchTestSet == null)
        {
            await _linkedTestSetFacade.SynchronizeTestSetAssignedTestCasesAsync(linkedTestSet,
                Enumerable.Empty<TestCaseOrchestratorDto>());
            var updateAsDeletedCmd = new UpdateAsDeletedLinkedTestSet
            {
                Id = linkedTestSet.Id,
                IsDeleted = true,
                DeletionTime = DateTime.UtcNow
            }.UseCommandContext(_operationContextAccessor);
            await _linkedTestSetService.UpdateAsDeletedAsync(updateAsDeletedCmd);
            return;
        }

        // Timestamps fall back to creation time when never modified. For example, a local time of
        // 10:00 and a remote time of 10:05 give updateAssignments true, while equal times leave
        // the decision to HasChanged.
        var knownLastChange = linkedTestSet.LastModificationTime ?? linkedTestSet.CreationTime;
        var actualLastChange = orchTestSet.LastModificationTime ?? orchTestSet.CreationTime;
        var updateAssignments = actualLastChange > knownLastChange;
        var hasChangesNotCoveredByLastModificationDate = linkedTestSet.HasChanged(orchTestSet);
        if (!updateAssignments && !hasChangesNotCoveredByLastModificationDate)
        {
            return;
        }

        if (updateAssignments)
        {
            // The first fetch passed false. This fetch passes true, as LinkTestSetAsync does,
            // before the remote TestCases are synced onto the link.
            orchTestSet = await _orchestratorRestService.GetTestSetAsync(linkedTestSet.TestSetKeys(),
                linkedTestSet.Folder.FolderKeys(), true);
            await _linkedTestSetFacade.SynchronizeTestSetAssignedTestCasesAsync(linkedTestSet,
                orchTestSet?.TestCases);
        }

        // ITestSetService is resolved in a scope that is disposed when the method returns.
        using var scope = _serviceScopeFactory.CreateScope();
        var testSetService = scope.ServiceProvider.GetRequiredService<ITestSetService>();
        var updateCmd = _mapper.Map<UpdateLinkedTestSet>(orchTestSet).UseCommandContext(_operationContextAccessor);
        updateCmd.Id = linkedTestSet.Id;
        var updateTmTestSet = _mapper.Map<UpdateTestSet>(orchTestSet).UseCommandContext(_operationContextAccessor);
        updateTmTestSet.Id = linkedTestSet.TmTestSetId;
        // AllowExternalEntity is set on the update of the local test set that this link owns.
        updateTmTestSet.AllowExternalEntity = true;
        await _linkedTestSetService.UpdateAsync(updateCmd);
        await testSetService.UpdateAsync(updateTmTestSet);
    }

    /// <summary>
    /// Creates the local test execution first, then starts the remote run, and returns the local
    /// id. If the remote start throws, the local record already exists and the exception propagates
    /// to the handler wrapping this call.
    /// </summary>
    private async Task<Guid> InternalStartTestExecutionAsync(
        Guid projectId,
        Guid? tmTestSetId,
        string testSetName,
        Guid? testExecutionId,
        OrchestratorTestSetExecutionDto orchestratorTestSetExecution,
        TestSetExecutionOptionsDto options, 
        FolderKeysDto folderKeys, 
        TestSetKeysDto testSetKeys)
    {
        var testExecutionIdValue = await _testExecutionService.CreateTestExecutionAsync(new CreateTestExecution(orchestratorTestSetExecution, testSetName, projectId, tmTestSetId, testExecutionId));

        await _orchestratorRestService.StartTestSetExecutionWithOptionsAsync(folderKeys, testSetKeys, options);

        return testExecutionIdValue;
    }

    /// <summary>
    /// Syncs one remote test set execution into local data. It pages through the test case
    /// executions, skipping unknown test cases and deleted projects, and creates or updates local
    /// test case executions per project. It then updates the set and finishes or publishes per test
    /// execution. Returns true when done, postponed or already complete; returns false when not
    /// covered by reconciliation, when the update fails, or when the set is still running.
    /// </summary>
    private async Task<bool> SynchronizeTestSetExecutionAsync(OrchestratorExecutionSyncContext orchestratorSyncContext, OrchestratorTestSetExecutionDto orchestratorTestSetExecution, FolderDto folder, bool reconcile, bool isAutoCancelation = true, bool reExecution = false)
    {
        if (reconcile)
        {
            // During reconcile, executions outside the reconciliation scope are not touched and
            // are reported as not synced.
            var isCoveredByReconciliation = await _reconciliationService.CoveredByReconciliation(orchestratorTestSetExecution.Id);
            if (!isCoveredByReconciliation)
            {
                return false;
            }
        }

        var currExecution = await _testSetExecutionService.GetByBatchExecutionKeyAsync(orchestratorTestSetExecution.BatchExecutionKey);
        // While a re-execution is running, normal polling skips this batch but reports success.
        // The re-execution sync path passes reExecution true and goes on.
        if (currExecution is { IsReExecutionRunning: true } && !reExecution)
        {
            //Postpones execution processing
            return true;
        }

        var failCurrentExecution = false;
        
        // In this method the flag defaults to true. SynchronizeReExecutionAsync passes false
        // unless asked, so auto-cancel applies mainly to normal polling.
        if (isAutoCancelation)
        {
            // Age is measured from StartTime, or CreationTime when StartTime is null. A set
            // started 80 hours ago and still running becomes Cancelled, and every non-final test
            // case execution in it is cancelled inside the loop below.
            var diffHours = DateTime.UtcNow.Subtract(orchestratorTestSetExecution.StartTime ?? orchestratorTestSetExecution.CreationTime).TotalHours;
            if(diffHours > 72 && !orchestratorTestSetExecution.Status.IsFinal())
            {
                orchestratorTestSetExecution.Status = TestExecutionStatus.Cancelled;
                failCurrentExecution = true;
            }
        }

        // Returns whether the local set changed, the current local set, and the state it had
        // before this call.
        var executionResult = await _testSetExecutionFacade.CreateOrUpdateTestSetExecutionAsync(orchestratorTestSetExecution, folder, reExecution);
        var executionUpdated = executionResult.CreatedOrUpdated;
        var testSetExecution = executionResult.TestSetExecution;
        var oldTestSetExecution = executionResult.OldTestSetExecution;
        
        // Nothing changed and details were already fully synced, so the test case pass is skipped.
        if (!executionUpdated && oldTestSetExecution?.SynchronizationComplete == true)
        {
            return true;
        }

        // The scope lives until the method returns, covering every scoped service used below,
        // including the unit of work.
        using var scope = _serviceScopeFactory.CreateScope();

        var orchestratorDataSynchronizationFacade =
            scope.ServiceProvider.GetRequiredService<IOrchestratorDataSynchronizationFacade>();

        // If a detail fetch task is already queued for this set, the method returns early so the
        // same details are not fetched twice.
        if (await orchestratorDataSynchronizationFacade.TaskExistsToFetchExecutionDetailsAsync(testSetExecution.Id))
        {
            _logger.LogInformation("Already Task exists to fetch the test set execution details, TestSetExecutionId={orchestratorTestSetExecutionId}", orchestratorTestSetExecution.Id);
            return true;
        }

        var polling = true;
        var lastId = 0L;
        // Maps each local test execution id to its project id. There is one entry per project
        // touched in this pass, and these entries drive the update, publish and finish steps after
        // the loop.
        var testCacheById = new Dictionary<Guid, Guid>();
        var featureFlagService = scope.ServiceProvider.GetRequiredService<IFeatureFlagService>();
        while (polling)
        {
            // Test case executions are paged by id, starting after 0, within the local set's
            // folder.
            var testCaseExecutions = await _orchestratorRestService.GetTestCaseExecutionsAsync(testSetExecution.TestSetExecutionId, lastId, PollingPageSize, testSetExecution.Folder.FolderKeys());
            var testCaseExecutionsArray = testCaseExecutions.ToImmutableArray();
            if (testCaseExecutionsArray.Length == 0) 
            {
                break;
            }
            
            foreach (var testCaseExecution in testCaseExecutionsArray)
            {
                var uniqueId = testCaseExecution.TestCase.Definition.UniqueId;
                
                // A null lookup result is cached too, so an unknown unique id is looked up at most
                // once per pass.
                if (!orchestratorSyncContext.TestCaseCache.TryGetValue(uniqueId, out var testCase))
                {
                    orchestratorSyncContext.TestCaseCache[uniqueId] = testCase = await _testCaseFacade.GetByAutomationIdAsync(uniqueId, throwNotFound: false);
                }

                if (testCase == null)
                {
                    continue;
                }
                
                var testCaseProjectId = testCase.ProjectId;
                
                // The project deletion status is cached per project for the pass; test case
                // executions of deleted projects are skipped.
                if (!orchestratorSyncContext.ProjectStatusCache.TryGetValue(testCaseProjectId, out var projectIsDeleted))
                {
                    orchestratorSyncContext.ProjectStatusCache[testCaseProjectId] = projectIsDeleted = await _projectStatusProvider.IsProjectDeleted(testCaseProjectId);
                }

                if(projectIsDeleted)
                {
                    continue;
                }

                if (failCurrentExecution && !testCaseExecution.Status.IsFinal())
                {
                    testCaseExecution.Status = TestExecutionStatus.Cancelled;
                }

                // After the automation data is updated, the cached test case is evicted so the
                // next lookup reads the fresh row.
                if (testCase.HasAutomationDataChanged(testCaseExecution))
                {
                    await _testCaseFacade.UpdateTestCaseAutomationAsync(testCaseExecution);
                    orchestratorSyncContext.TestCaseCache.Remove(uniqueId);
                }

                var (testSetExecutionId, executionCreated) = await GetOrCreateTestExecutionAsync(orchestratorSyncContext, testSetExecution, orchestratorTestSetExecution.TestSet.Name, testCase.ProjectId);

                // Only the first project seen for a test execution is recorded; later items cannot
                // overwrite it.
                if (!testCacheById.ContainsKey(testSetExecutionId))
                {
                    testCacheById[testSetExecutionId] = testCase.ProjectId;
                }
                
                var testCaseExecutionInfoDto = await _testCaseExecutionFacade.CreateOrUpdateTestCaseExecutionAsync(testCaseExecution, testCase.Id, testSetExecutionId, testSetExecution.Id, testCase.ProjectId);
                // Acts only when the test case execution was created or updated and is final.
                // Consumers are told the test execution is running. Detail sync is then triggered
                // when the feature flag is on and the status is not Cancelled; otherwise the
                // change impact analysis starts.
                if (testCaseExecutionInfoDto && testCaseExecution.Status.IsFinal())
                {
                    await NotifyConsumersAsync(testSetExecutionId.ToString(), nameof(TestExecutionStatus.Running));
                    if (   featureFlagService.IsEnabled(Feature.EnableOrchestratorDataSync) 
                        && testCaseExecution.Status != TestExecutionStatus.Cancelled)
                    {
                        await orchestratorDataSynchronizationFacade.TriggerSyncTestCaseExecutionDetailsAsync(
                            testCase,
                            testCaseExecution.Id,
                            testCaseExecution.JobKey,
                            testSetExecution,
                            testSetExecutionId,
                            _operationContextAccessor.OperationContext.TenantKey!.Value);
                    }
                    else
                    {
                        await _changeImpactPayloadFinderService.StartSapChangeImpactAnalysisAsync(
                            testCaseProjectId, testCase.Id, testSetExecution.Id, testCaseExecution.Id);
                    }
                }
            }

            // The next page starts after the last id of this page; a short page ends the loop.
            lastId = testCaseExecutionsArray[^1].Id;
            polling = testCaseExecutionsArray.Length == PollingPageSize;
        }

        // If this update fails, the method returns false without finishing or publishing anything,
        // so the poller does not count the execution as synced.
        var testSetToUpdate = _mapper.Map<UpdateTestSetExecution>(testSetExecution);
        var (successful, _) = await _testSetExecutionService.TryUpdateTestSetExecutionAsync(testSetToUpdate);
        if (!successful)
        {
            return false;
        }

        // For a changed set that is still running, each test execution is updated at most once per
        // pass, the synchronized event is published with its run id, and consumers are notified.
        // All of this happens under one unit of work. Returning false keeps the execution out of
        // lastSuccessfulId until it is final.
        if (executionUpdated && !testSetExecution.Status.IsFinal())
        {
            var testExecutionService = scope.ServiceProvider.GetRequiredService<TestManagement.Abstractions.ServiceInterfaces.ITestExecutionService>();
            var unitOfWorkProvider = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();
            using var unitOfWork = unitOfWorkProvider.Create();
            foreach (var execution in testCacheById)
            {
                await UpdateTestExecutionAsync(orchestratorSyncContext, testSetExecution, execution.Value);

                var tmTestExecution = await testExecutionService.GetByIdAsync(execution.Key);
                await _testExecutionService.PublishOrchestratorSynchronizedEvent(execution.Key, execution.Value, tmTestExecution.RunId);
                await NotifyConsumersAsync(execution.Key.ToString(), nameof(TestExecutionStatus.Running));
            }
            await unitOfWork.CompleteAsync();
            
            return false;
        }

        // For a changed set that is final, SynchronizationComplete is true when detail sync is off
        // or no test execution was touched. For example, with the flag on and two test executions
        // it stays false. Then, when the old set was already final, the method stops there.
        if (executionUpdated && testSetExecution.Status.IsFinal())
        {
         var synchronized = !featureFlagService.IsEnabled(Feature.EnableOrchestratorDataSync) ||
                     !testCacheById.Any();
            testSetToUpdate = _mapper.Map<UpdateTestSetExecution>(testSetExecution);
            testSetToUpdate.SynchronizationComplete = synchronized;
            await _testSetExecutionService.TryUpdateTestSetExecutionAsync(testSetToUpdate);
            if (oldTestSetExecution?.Status.IsFinal() == true)
            {
                return true;
            }
            // With detail sync on, touched executions and a non-cancelled status, finishing is
            // left to the detail sync. A re-execution passes the next run id, so RunId 2 is sent
            // as 3.
            if ((featureFlagService.IsEnabled(Feature.EnableOrchestratorDataSync) &&
                 testCacheById.Any()) && testSetExecution.Status != TestExecutionStatus.Cancelled)
        {
            await orchestratorDataSynchronizationFacade.TriggerSyncTestSetExecutionDetailsAsync(
                testSetExecution,
                _operationContextAccessor.OperationContext.TenantKey!.Value,
                orchestratorTestSetExecution.CoverageStatus,
                reExecution ? orchestratorTestSetExecution.RunId + 1 : orchestratorTestSetExecution.RunId);
            return true;
        }
            
            // Otherwise each touched test execution is updated, published, sent its finish command
            // and reported to consumers as Finished.
            var testExecutionService = scope.ServiceProvider.GetRequiredService<TestManagement.Abstractions.ServiceInterfaces.ITestExecutionService>();
            foreach (var execution in testCacheById)
            {
                await UpdateTestExecutionAsync(orchestratorSyncContext, testSetExecution, execution.Value);
                
                var tmTestExecution = await testExecutionService.GetByIdAsync(execution.Key);
                await _testExecutionService.PublishOrchestratorSynchronizedEvent(execution.Key, execution.Value, tmTestExecution.RunId);
             await SendFinishCommand(execution.Key, reExecution);
             await NotifyConsumersAsync(execution.Key.ToString(), nameof(TestManagement.Abstractions.Enums.TestExecutionStatus.Finished));
            }
        }

        return true;
    }

    private async Task NotifyConsumersAsync(string executionId, string status)
    {
        await _signalREventHandler.NotifyConsumersAsync(new TestExecutionStatusUpdateEvent { ExecutionId = executionId, Status = status });
    }

    /// <summary>
    /// Finds the local test execution for a test set execution and project. It checks the pass
    /// cache first, then the store; when neither has one, it creates one under the linked local
    /// test set, if any. A newly created execution for a non-final set is marked synced, so
    /// UpdateTestExecutionAsync skips it this pass.
    /// </summary>
    private async Task<(Guid testExecutionId, bool executionCreated)> GetOrCreateTestExecutionAsync(OrchestratorExecutionSyncContext orchestratorSyncContext, TestSetExecutionDto testSetExecution, string testSetName, Guid projectId)
    {
        var testExecutionInfo = orchestratorSyncContext.TestExecutionCache.FirstOrDefault(te => te.Matches(testSetExecution.Id, projectId));
        if (testExecutionInfo is not null)
        {
            return (testExecutionInfo.TestExecutionId, false);
        }
        var testExecutionId = await _testExecutionService.GetIdAndUpdateAsync(projectId, testSetExecution.BatchExecutionKey, testSetExecution.Id);
        var executionCreated = false;
        if (testExecutionId == null)
        {
            var testSetKeys = testSetExecution.TestSetKeys();
            // A missing link is cached with a null TestSetId, so the store is queried at most once
            // per set and project per pass.
            var linkedTestSetInfo = orchestratorSyncContext.LinkedTestSetCache.FirstOrDefault(lts => lts.Matches(testSetKeys, projectId));
            if (linkedTestSetInfo is null)
            {
                var linkedTestSet = await _linkedTestSetService.GetByProjectAndOrchestratorTestSetKeysAsync(projectId, testSetKeys);
                orchestratorSyncContext.LinkedTestSetCache.Add(linkedTestSetInfo = new LinkedTestSetTuple { OrchestratorTestSetKeys = testSetKeys, ProjectId = projectId, TestSetId = linkedTestSet?.TmTestSetId });
            }

            TestExecutionStatus? overridenStatus = null;
            DateTime? overridenEndTime = null;
            try
            {
                // The create command is built from the DTO itself, so a final status and end time
                // are swapped for Pending and null while the command is built and sent.
                if (testSetExecution.Status.IsFinal())
                {
                    overridenStatus = testSetExecution.Status;
                    overridenEndTime = testSetExecution.EndTime;
                    testSetExecution.Status = TestExecutionStatus.Pending;
                    testSetExecution.EndTime = null;
                }
                testExecutionId = await _testExecutionService.CreateTestExecutionAsync(new CreateTestExecution(testSetExecution, testSetName, projectId, linkedTestSetInfo.TestSetId));
                executionCreated = true;
            }
            finally
            {
                // The finally block restores the caller's status and end time even when creation
                // throws, because the same DTO is used after this call.
                if (overridenStatus.HasValue)
                {
                    testSetExecution.Status = overridenStatus.Value;
                    testSetExecution.EndTime = overridenEndTime;
                }
            }
        }

        orchestratorSyncContext.TestExecutionCache.Add(testExecutionInfo = new TestExecutionTuple { TestSetExecutionId = testSetExecution.Id, ProjectId = projectId, TestExecutionId = testExecutionId.Value });
        if (executionCreated && !testSetExecution.Status.IsFinal())
        {
            orchestratorSyncContext.SynchronizedTestExecutions.Add(testExecutionInfo.TestExecutionId);
        }
        return (testExecutionId.Value, executionCreated);
    }

    /// <summary>
    /// Updates a cached test execution from the set at most once per pass. Executions not in the
    /// cache, or already marked synced, are skipped.
    /// </summary>
    private async Task UpdateTestExecutionAsync(OrchestratorExecutionSyncContext orchestratorSyncContext, TestSetExecutionDto testSetExecution, Guid projectId)
    {
        var testExecutionInfo = orchestratorSyncContext.TestExecutionCache.FirstOrDefault(te => te.Matches(testSetExecution.Id, projectId));
        if (testExecutionInfo is null || orchestratorSyncContext.SynchronizedTestExecutions.Contains(testExecutionInfo.TestExecutionId))
        {
            return;
        }

        await _testExecutionService.UpdateTestExecutionAsync(testSetExecution, projectId);
        orchestratorSyncContext.SynchronizedTestExecutions.Add(testExecutionInfo.TestExecutionId);
    }

    /// <summary>
    /// Runs the call and maps HTTP errors to error codes passed to the caller. A caller entry for
    /// the status wins. Otherwise 403, 409, 500, 503 and 504 map to the generic code, 400 to bad
    /// request and 429 to too many requests. For example, a 404 with no caller entry is rethrown
    /// unchanged. Cleanup runs first for every HTTP error; other exception types skip it.
    /// </summary>
    private async Task<T> HandleCreateAndExecuteTestSetExceptionAsync<T>(
            Func<Task<T>> method,
            IDictionary<HttpStatusCode, string> errorMessages = null,
            Action cleanupDelegate = null)
        {
            T returnValue;
            try
            {
                returnValue = await method();
            }
            catch (HttpClientApiException ex)
            {
                cleanupDelegate?.Invoke();

                string errorMessage = string.Empty;
                if (errorMessages?.ContainsKey(ex.StatusCode) ?? false)
                {
                    errorMessage = errorMessages[ex.StatusCode];
                }
                else
                {
                    switch (ex.StatusCode)
                    {
                        case HttpStatusCode.Forbidden:
                        case HttpStatusCode.Conflict:
                        case HttpStatusCode.InternalServerError:
                        case HttpStatusCode.ServiceUnavailable:
                        case HttpStatusCode.GatewayTimeout:
                            errorMessage = ErrorCodes.ResponseError_TestManager_GenericExecuteTestSetOnOrchestrator;
                            break;
                        case HttpStatusCode.BadRequest:
                            errorMessage = ErrorCodes.ResponseError_TestManager_BadRequestFromOrchestrator;
                            break;
                        case HttpStatusCode.TooManyRequests:
                            errorMessage = ErrorCodes.ResponseError_TestManager_TooManyRequestsFromOrchestrator;
                            break;
                    }
                }

                if (!string.IsNullOrWhiteSpace(errorMessage))
                {
                    throw new HttpClientApiException(
                        message: errorMessage,
                        statusCode: ex.StatusCode,
                        innerException: ex,
                        responseContent: ex.ResponseContent, passErrorMessageToCaller: true);
                }

                // Statuses with no code are rethrown with their original stack.
                throw;
            }
            catch (OrchestratorExecutionException exOrch)
            {
                // An Orchestrator execution failure becomes a 400 with its message passed to the
                // caller. The inner exception attached is that failure's own inner exception, not
                // the failure itself.
                throw new HttpClientApiException(message: exOrch.Message, statusCode: HttpStatusCode.BadRequest, innerException: exOrch.InnerException, passErrorMessageToCaller: true);
            }

            return returnValue;
        }

    /// <summary>
    /// Re-execution is refused when the test execution has activity coverage results.
    /// </summary>
    private async Task ValidateActivityCoverage(StartReExecution command)
    {
        var testExecutionCoverageResult = await GetTestExecutionCoverageAsync(command.TestExecutionId);
        if (testExecutionCoverageResult.Any())
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.GenericError,
                ErrorCodes.Validation_TestManagement_TestReExecution_ActivityCoverage_Exists,
                new KeyValuePair<string, object>("id", command.TestExecutionId));
        }
    }

    /// <summary>
    /// Marks the set as re-running, starts the remote re-run of the selected test case executions,
    /// and then removes their local rows and logs. The previous status, sync flag and re-run flag
    /// are read before the reset so the catch block can put them back.
    /// </summary>
    private async Task<TestSetExecutionWithFolderDto> ReExecuteTestCaseExecutions(StartReExecution command, Guid testSetExecutionId)
    {
        var previousTestSetExecution = await _testSetExecutionService.GetByIdAsync(testSetExecutionId);
        var testSetExecution = await ResetTestSetExecutionAsync(testSetExecutionId);
        var testCaseExecutions = await _testCaseExecutionService.GetByTestSetExecutionId(testSetExecutionId);

        var reExecuteTestCaseExecutions = GetReExecuteTestCaseExecutions(command, testCaseExecutions);
        // Deferred; it is enumerated again for each entry checked by the Contains call below.
        var reExecuteAutomationIds = reExecuteTestCaseExecutions.Select(tce => tce.UniqueId);

        // Collects the log ids of requested entries whose automation id was actually selected for
        // re-run.
        var testCaseLogIds = command.AutomationIdReExecutions
            .Where(d => reExecuteAutomationIds.Contains(d.Key))
            .Select(p => p.Value.TestCaseLogId);

        // The remote re-execution is started before local rows are deleted, so a remote failure
        // leaves the local test case executions and logs in place; the reset above is undone.
        try
        {
            await ReExecuteTestCaseExecutionsAsync(reExecuteTestCaseExecutions, testSetExecution.Folder.FolderKeys(),
                command);
        }
        catch
        {
            await _testSetExecutionService.TryResetTestSetExecutionAsync(new ResetTestSetExecution
            {
                Id = testSetExecutionId,
                Status = previousTestSetExecution.Status,
                SynchronizationComplete = previousTestSetExecution.SynchronizationComplete,
                IsReExecutionRunning = previousTestSetExecution.IsReExecutionRunning
            });
            throw;
        }
        // Runs only after a successful remote start. The selected executions are hard-deleted,
        // while their test case logs are soft-deleted.
        await _testCaseExecutionService.BulkDeleteAsync(reExecuteTestCaseExecutions.Select(tce => tce.Id));
        await BulkSoftDeleteTestCaseLogsAsync(testCaseLogIds);

        return testSetExecution;
    }

    /// <summary>
    /// Sets the set back to Pending, marks its sync as incomplete and raises the re-run flag. The
    /// flag makes normal polling postpone this batch.
    /// </summary>
    private async Task<TestSetExecutionWithFolderDto> ResetTestSetExecutionAsync(Guid testSetExecutionId)
    {
        var resetTestSetExecution = new ResetTestSetExecution
        {
            Id = testSetExecutionId,
            Status = TestExecutionStatus.Pending,
            SynchronizationComplete = false,
            IsReExecutionRunning = true
        };

        var testSetExecution = await _testSetExecutionService.TryResetTestSetExecutionAsync(resetTestSetExecution);
        return testSetExecution;
    }

    /// <summary>
    /// Sends the selected remote test case execution ids with the execution order requested per
    /// unique id. Throws when nothing is selected, before any remote call.
    /// </summary>
    private async Task ReExecuteTestCaseExecutionsAsync(IEnumerable<TestCaseExecutionDto> reExecuteTestCaseExecutions, FolderKeysDto folderKeys,
        StartReExecution command)
    {
        if (!reExecuteTestCaseExecutions.Any())
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.Orchestrator_ReExecuteWithNoTestCases,
                ErrorCodes.Validation_Orchestrator_ReExecuteTestSetWithNoTestCasesAssigned,
                new KeyValuePair<string, object>("id", command.TestExecutionId));
        }

        var createReExecution = new CreateReExecution
        {
            TestCaseExecutions = reExecuteTestCaseExecutions.Select(tce => new TestCaseExecution
            {
                TestCaseExecutionId = tce.TestCaseExecutionId,
                ExecutionOrder = command.AutomationIdReExecutions[tce.UniqueId].ExecutionOrder
            }),
            EnforceExecutionOrder = command.EnforceExecutionOrder
        };

        try
        {
            // Any exception from the remote call is logged and replaced by a
            // CustomInvalidOperationException that carries the request as data.
            // ReExecuteTestCaseExecutions then restores the previous set state.
            await _orchestratorRestService.ReExecuteTestCaseExecutionsAsync(folderKeys, createReExecution);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to re-execute test case logs: TestCaseExecutionId(s) not found.");
            throw new CustomInvalidOperationException(ApplicationErrorCode.Db_ExecutionFailed,
                ErrorCodes.Validation_TestManagement_TestCaseReExecution_No_Associated_Orch_Execution,
                new KeyValuePair<string, object>("id", createReExecution));
        }
    }
    
    /// <summary>
    /// Keeps executions whose unique id is requested. A null variation matches any entry for that
    /// id; otherwise the variations must be equal. With an entry A/"v1": (A, null) and (A, "v1")
    /// are kept, (A, "v2") and (B, anything) are dropped.
    /// </summary>
    private static IEnumerable<TestCaseExecutionDto> GetReExecuteTestCaseExecutions(StartReExecution command, IEnumerable<TestCaseExecutionDto> testCaseExecutions) 
    {
        return testCaseExecutions.Where(tce =>
        {
            if (!command.AutomationIdReExecutions.ContainsKey(tce.UniqueId))
                return false;
            if (tce.DataVariationIdentifier == null)
                return command.AutomationIdReExecutions.ContainsKey(tce.UniqueId);
            var reExecution = command.AutomationIdReExecutions[tce.UniqueId];
            return reExecution.VariationId == tce.DataVariationIdentifier &&
                   command.AutomationIdReExecutions.ContainsKey(tce.UniqueId);
        });
    }

    private async Task BulkSoftDeleteTestCaseLogsAsync(IEnumerable<Guid> testCaseLogIds)
    {
        await _testCaseLogFacade.BulkSoftDeleteAsync(testCaseLogIds);
    }

    /// <summary>
    /// A re-execution sends FinishTestReExecution. A first run sends FinishTestExecution with
    /// AllowExternalEntity set. Both carry the current command context and go over the service bus.
    /// </summary>
    private async Task SendFinishCommand(Guid testExecutionId, bool reExecution)
    {
        if (reExecution)
        {
            var finishTestReExecution = new FinishTestReExecution { Id = testExecutionId }.UseCommandContext(_operationContextAccessor);
            await _simpleServiceBus.Send(finishTestReExecution);
        }
        else
        {
            var finishTestExecution = new FinishTestExecution { Id = testExecutionId, AllowExternalEntity = true }.UseCommandContext(_operationContextAccessor);
            await _simpleServiceBus.Send(finishTestExecution);
        }
    }
}
