/*
 * Pushes the finished test case results of a Test Manager execution to ServiceNow, once for each
 * connection returned for the execution's project. SynchronizeTestExecutionAsync loops over those
 * connections and builds an API client from each connection's server URL, user name and decrypted
 * password. For each connection it then loads the execution, the connection's mapped test cases
 * and the logs already synced. It fetches the execution's ended Passed or Failed logs for those
 * cases and hands any it finds to the result pusher.
 */
#region



#endregion Using Directives

using UiPath.TestManagementHub.ServiceNow.Api;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Services.Impl;

public class ServiceNowTestExecutionFacade : IServiceNowTestExecutionFacade
{
    private readonly IServiceNowResultPusher _resultPusher;
    private readonly IServiceNowTestCaseService _testCaseService;
    private readonly IServiceNowTestCaseLogService _testCaseLogService;
    private readonly IServiceNowConnectionService _connectionService;
    private readonly IServiceNowConfigurationService _configurationService;
    private readonly ITestManagerExecutionFacade _testManagerExecutionFacade;
    private readonly IServiceNowApiClientFactory _clientFactory;

    /// <summary>
    /// Every dependency is required, so a null one fails construction with ArgumentNullException
    /// instead of failing later at first use.
    /// </summary>
    public ServiceNowTestExecutionFacade(
        IServiceNowResultPusher resultPusher,
        IServiceNowTestCaseService testCaseService,
        IServiceNowTestCaseLogService testCaseLogService,
        IServiceNowConnectionService connectionService,
        IServiceNowConfigurationService configurationService,
        ITestManagerExecutionFacade testManagerExecutionFacade,
        IServiceNowApiClientFactory clientFactory)
    {
        _resultPusher = resultPusher ?? throw new ArgumentNullException(nameof(resultPusher));
        _testCaseService = testCaseService ?? throw new ArgumentNullException(nameof(testCaseService));
        _testCaseLogService = testCaseLogService ?? throw new ArgumentNullException(nameof(testCaseLogService));
        _connectionService = connectionService ?? throw new ArgumentNullException(nameof(connectionService));
        _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
        _testManagerExecutionFacade = testManagerExecutionFacade ??
            throw new ArgumentNullException(nameof(testManagerExecutionFacade));
        _clientFactory = clientFactory ?? throw new ArgumentNullException(nameof(clientFactory));
    }

    public async Task SynchronizeTestExecutionAsync(SyncTestExecution syncExecution)
    {
        var connections = await _connectionService.GetExecutionConnectionsByTmProjectIdAsync(syncExecution.TmProjectId);

        // check all the connections that are enabled for execution
        foreach (var connection in connections)
        {
            // A separate client is built for each connection because each connection carries its
            // own server URL and credentials.
            var client = await GetClientForConnectionAsync(connection);
            await SynchronizeTestResultsAsync(client, connection.Id, syncExecution.TmTestExecutionId);
        }
    }

    private async Task SynchronizeTestResultsAsync(IServiceNowApiClient client, Guid connectionId,
        Guid tmTestExecutionId)
    {
        // A missing execution ends only this connection's pass, and the caller's loop goes on to
        // the next connection.
        var tmTestExecution =
            await _testManagerExecutionFacade.GetTestExecutionByIdAsync(tmTestExecutionId);
        if (tmTestExecution is null)
            return;

        // ToList materializes the cases once, so the Any check and the dictionary below do not
        // enumerate the source twice.
        var testCases = (await _testCaseService.GetTestCasesForConnection(connectionId)).ToList();
        if (!testCases.Any())
            return;

        // The map from Test Manager case ids to ServiceNow sys ids limits the log query through
        // its keys and is handed to the pusher. A duplicate TmTestCaseId makes ToDictionary throw
        // ArgumentException, which aborts the whole sync.
        var tmTestCaseIdToSysId = testCases.ToDictionary(tc => tc.TmTestCaseId, tc => tc.SysId);

        // The logs already recorded as synced for this connection and execution are passed to the
        // log query together with the case ids.
        var alreadySyncedLogs =
            await _testCaseLogService.GetSyncedAsync(connectionId, tmTestExecutionId);

        var tmTestCaseLogs = (await _testManagerExecutionFacade
                .GetTestCaseLogsInTestExecutionForTestCasesAsync(tmTestExecution.Id,
                    tmTestCaseIdToSysId.Keys, alreadySyncedLogs))
            .Where(ReadyToSync).ToArray();

        // When no log qualifies, the pusher is skipped and nothing is sent for an empty batch.
        if (tmTestCaseLogs.Any())
            await _resultPusher.Push(client, connectionId, tmTestExecution, tmTestCaseLogs, tmTestCaseIdToSysId);
    }

    /// <summary>
    /// The or pattern applies only to Result, so a log qualifies when it has an end time and is
    /// Passed or Failed. For example, a Failed log with a null ExecutionEnd is filtered out, and so
    /// is an ended log with any other result.
    /// </summary>
    private bool ReadyToSync(TestManagementHub.TestManagement.Abstractions.DTOs.TestCaseLogDto testCaseLog)
        => testCaseLog.ExecutionEnd is not null &&
            testCaseLog.Result is TestManagement.Abstractions.DTOs.Result.Passed or
                TestManagement.Abstractions.DTOs.Result.Failed;

    private async Task<IServiceNowApiClient> GetClientForConnectionAsync(Abstractions.DTOs.ServiceNowConnectionDto connection)
    {
        var userName = connection.UserName;
        var url = connection.ServerUrl;
        // The stored password is encrypted and is decrypted on every call before it is given to
        // the client factory.
        var password = await _configurationService.DecryptPasswordAsync(connection.Password);
        return _clientFactory.CreateApiClient(url, userName, password);
    }
}
