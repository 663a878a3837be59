using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.XRayApi;
using UiPath.TestManagementHub.XRay.Connector.XRayApi.Serialization.Post;

namespace UiPath.TestManagementHub.XRay.Connector.Services.Impl;

/// <summary>
/// Keeps the Xray copies of a project's test executions and their results, one execution record
/// per Xray connection of the project, and imports a finished execution's results into Xray.
/// </summary>
public class XRayTestExecutionFacade : IXRayTestExecutionFacade
{
    private readonly ILogger<XRayTestExecutionFacade> _logger;
    private readonly IXRayConnectionService _connectionService;
    private readonly IXRayTestExecutionService _testExecutionService;
    private readonly IXRayTestCaseLogService _testCaseLogService;
    private readonly IXRayTestCaseService _testCaseService;
    private readonly IXRayApiClient _xRayApiClient;

    public XRayTestExecutionFacade(
        ILogger<XRayTestExecutionFacade> logger,
        IXRayConnectionService connectionService,
        IXRayTestExecutionService testExecutionService,
        IXRayTestCaseLogService testCaseLogService,
        IXRayTestCaseService testCaseService,
        IXRayApiClient xRayApiClient)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _connectionService = connectionService ?? throw new ArgumentNullException(nameof(connectionService));
        _testExecutionService = testExecutionService ?? throw new ArgumentNullException(nameof(testExecutionService));
        _testCaseLogService = testCaseLogService ?? throw new ArgumentNullException(nameof(testCaseLogService));
        _testCaseService = testCaseService ?? throw new ArgumentNullException(nameof(testCaseService));
        _xRayApiClient = xRayApiClient ?? throw new ArgumentNullException(nameof(xRayApiClient));
    }

    /// <summary>
    /// A connection whose settings were deleted (blank server URL) gets no record.
    /// </summary>
    public async Task CreateTestExecutionAsync(CreateXRayTestExecution createXRayTestExecution)
    {
        var connections = await _connectionService.GetConnectionsByProjectIdAsync(createXRayTestExecution.ProjectId);
        foreach (var connection in connections.Where(c => !string.IsNullOrEmpty(c.ServerUrl)))
        {
            createXRayTestExecution.ConnectionId = connection.Id;
            await _testExecutionService.CreateXRayTestExecutionAsync(createXRayTestExecution);
        }
    }

    /// <summary>
    /// Once the execution is finished or cancelled, its results go to Xray.
    /// </summary>
    public async Task UpdateTestExecutionAsync(UpdateXRayTestExecution updateXRayTestExecution)
    {
        var executions = await _testExecutionService.UpdateXRayTestExecutionsAsync(updateXRayTestExecution);
        if (executions.Any(e => e.IsFinished))
        {
            await SynchronizeTestExecutionAsync(updateXRayTestExecution.TmTestExecutionId);
        }
    }

    /// <summary>
    /// Results are removed only for executions that no other connection still mirrors.
    /// </summary>
    public async Task DeleteTestExecutionsByConnectionIdAsync(Guid connectionId)
    {
        foreach (var tmTestExecutionId in (await _testExecutionService.GetTmTestExecutionIdsWithSingleConnectionByConnectionIdAsync(connectionId)).Distinct())
        {
            await _testCaseLogService.DeleteXRayTestCaseLogsByTmTestExecutionIdAsync(tmTestExecutionId);
        }
        await _testExecutionService.DeleteXRayTestExecutionsByConnectionIdAsync(connectionId);
    }

    /// <summary>
    /// Results are kept only for executions that an Xray connection mirrors.
    /// </summary>
    public async Task CreateTestCaseLogAsync(CreateXRayTestCaseLog createXRayTestCaseLog)
    {
        if ((await _testExecutionService.GetXRayConnectionIdsByTmTestExecutionIdAsync(createXRayTestCaseLog.TestExecutionId)).Any())
        {
            await _testCaseLogService.CreateXRayTestCaseLogAsync(createXRayTestCaseLog);
        }
    }

    public Task UpdateTestCaseLogAsync(UpdateXRayTestCaseLog updateXRayTestCaseLog) =>
        _testCaseLogService.UpdateXRayTestCaseLogAsync(updateXRayTestCaseLog);

    /// <summary>
    /// Imports the results into each connection's Xray, under the test keys of that connection's
    /// test cases, and links the record to the test execution issue that Xray answers with; the
    /// next import of the same execution goes to that issue.
    /// </summary>
    public async Task SynchronizeTestExecutionAsync(Guid testExecutionId)
    {
        // The logs come joined with the test cases of every connection: one result per test case
        // and variation is kept.
        var logs = (await _testCaseLogService.GetTestCaseLogsByTmTestExecutionIdAsync(testExecutionId))
            .GroupBy(l => (l.TestCaseId, l.VariationId)).Select(g => g.First()).ToList();
        foreach (var execution in await _testExecutionService.GetXRayTestExecutionsByTmTestExecutionIdAsync(testExecutionId))
        {
            var results = new ImportExecutionResults
            {
                TestExecutionKey = string.IsNullOrEmpty(execution.JiraKey) ? null : execution.JiraKey,
                Info = new ExecutionInfo { Summary = execution.Name, StartDate = execution.ExecutionStart, FinishDate = execution.ExecutionFinished }
            };
            foreach (var log in logs)
            {
                var testKey = await _testCaseService.GetTestKeyByTmTestCaseIdAndConnectionIdAsync(log.TestCaseId, execution.ConnectionId);
                if (!string.IsNullOrEmpty(testKey))
                {
                    results.Tests.Add(new TestRun { TestKey = testKey, Start = log.ExecutionStart, Finish = log.ExecutionEnd, Result = log.Result });
                }
            }

            if (!results.Tests.Any())
            {
                _logger.LogInformation($"No Xray test results for execution {testExecutionId} on connection {execution.ConnectionId}");
                continue;
            }

            var issue = await _xRayApiClient.ImportExecutionResultsAsync(execution.ConnectionId, results);
            await _testExecutionService.UpdateXRayTestExecutionJiraLinkAsnyc(execution.Id, long.Parse(issue.Id), issue.Key);
        }
    }
}
