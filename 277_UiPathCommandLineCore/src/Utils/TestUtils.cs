/*
 * Helpers for test-set runs. They build a report entry from an execution DTO and the awaited
 * per-case results, and retry a re-execution call with a delay after each failure. They also copy
 * argument values, write the report as indented JSON or convert it to JUnit, and pick report file
 * names by type.
 */
using Microsoft.Rest;
using Newtonsoft.Json;
using UiPath.CommandLine.Core.Arguments;
using UiPath.CommandLine.Core.Clients;
using UiPath.CommandLine.Core.Exceptions;
using UiPath.CommandLine.Core.IdentityHandlers.Utils;
using UiPath.CommandLine.Core.Models.Reporting;
using UiPath.CommandLine.Core.Properties;
using UiPath.Orchestrator.Web.ClientV3;

namespace UiPath.CommandLine.Core.Utils;

internal static class TestUtils
{
    /// <summary>
    /// Builds the report entry for one test set run. Cases with status Completed are counted as
    /// failures when any assertion did not succeed; cases with status Failed whose assertions all
    /// succeeded failed in the run itself and are counted as errors.
    /// </summary>
    public static async Task<UiPathTestReport.TestSetRun> GetTestSetRun(TestSetExecutionDto currentExecution, TestSetDescriptor testSetDescriptor, List<Task<UiPathTestReport.TestCaseRun>> testCases, double time)
    {
        // A Completed case with an assertion whose Succeeded is null still counts as a failure,
        // because only true passes. A Failed case with no assertions counts as an error, because
        // All is true on an empty list. A Completed case with no assertions counts as neither. A
        // null Status throws InvalidOperationException. A null Id becomes -1 and a missing
        // StartTime becomes the current UTC time. Time and DurationMs get the same value. If any
        // case task faults, awaiting WhenAll throws.
        return new UiPathTestReport.TestSetRun
        {
            Name = currentExecution.Name,
            TestCasesCount = currentExecution.TestCaseExecutions.Count,
            FailuresCount = currentExecution.TestCaseExecutions.Count(e =>
                e.Status == TestCaseExecutionStatus.Completed &&
                e.TestCaseAssertions.Any(a => a.Succeeded is not true)),
            ErrorsCount = currentExecution.TestCaseExecutions.Count(e =>
                e.Status == TestCaseExecutionStatus.Failed &&
                e.TestCaseAssertions.All(a => a.Succeeded is true)),
            CanceledCount = currentExecution.TestCaseExecutions.Count(e =>
                e.Status is TestCaseExecutionStatus.Aborted or TestCaseExecutionStatus.Canceled),
            Status = currentExecution.Status!.Value.ToString(),
            Time = time,
            TestCaseExecutions = (await Task.WhenAll(testCases)).ToList(),
            Id = currentExecution.Id!.GetValueOrDefault(-1),
            TestSetId = testSetDescriptor.Id,
            DurationMs = time,
            Packages = testSetDescriptor.Packages.Select(p => new UiPathTestReport.TestPackage
            {
                Name = p.Name,
                Version = p.Version
            }).ToList(),
            StartTime = currentExecution.StartTime?.DateTime ?? DateTime.UtcNow,
            Environment = testSetDescriptor.FolderName
        };
    }

    /// <summary>
    /// Tries the action up to three times and catches every exception type. delayAction is awaited
    /// after each failure, including the third, and then the last exception is thrown. Example: two
    /// failures and then a success return the third result after two delays.
    /// </summary>
    public static async Task<HttpOperationResponse<IReadOnlyList<TestCaseExecutionDto>>> ReexecuteTestCasesWithResilientStrategy(Func<Task<HttpOperationResponse<IReadOnlyList<TestCaseExecutionDto>>>> action, Func<Task> delayAction)
    {
        // This placeholder is always replaced before the throw, because the loop only exits by
        // returning or after three caught exceptions.
        var lastException = new Exception();
        var retryCount = 3;

        while (retryCount > 0)
        {
            try
            {
                return await action.Invoke();
            }
            // When we get resource/timeout/giving up 
            catch (Exception e)
            {
                // We delay execution before retrying.
                // This is because huge load is resource-intensive and typically additional retries only add load to the system.
                await delayAction.Invoke();
                lastException = e;
                retryCount--;
            }
        }

        throw lastException;
    }

    public static async Task DelayExecution(int seconds, CancellationToken cancellationToken)
    {
        // If the token is cancelled, the delay ends early with TaskCanceledException.
        await Task.Delay(TimeSpan.FromSeconds(seconds), cancellationToken);
    }

    /// <summary>
    /// Copies only Value into the definition argument. If either argument is null, nothing changes.
    /// </summary>
    public static void UpdateTestSetInputArgumentDto(TestSetInputArgumentDto? argumentFromDefinition, TestSetInputArgumentDto? argumentWithValue)
    {
        if (argumentWithValue is not null && argumentFromDefinition is not null)
        {
            argumentFromDefinition.Value = argumentWithValue.Value;
        }
    }

    /// <summary>
    /// Overwrites any existing file. Both writers are using declarations, so they are disposed at
    /// method exit in reverse order, which flushes the JSON.
    /// </summary>
    public static void WriteTestReportToFile(string testResultsPath, UiPathTestReport uiPathTestReport)
    {
        using var writer = new StreamWriter(testResultsPath, append: false);
        using JsonWriter jsonWriter = new JsonTextWriter(writer);
        {
            jsonWriter.Formatting = Newtonsoft.Json.Formatting.Indented;

            JsonSerializer serializer = new JsonSerializer();
            serializer.Serialize(jsonWriter, uiPathTestReport);
        }
    }

    /// <summary>
    /// Supplies TestSetId, Packages and Environment (from FolderName) to GetTestSetRun.
    /// </summary>
    public record TestSetDescriptor(
        long Id,
        string Name,
        string FolderName,
        IList<TestPackageDescriptor> Packages
    );

    public record TestPackageDescriptor(
        string Name,
        string Version
    );

    /// <summary>
    /// Success means every test set status string equals Completed. A report with no test set
    /// executions counts as successful.
    /// </summary>
    public static bool GetReportExecutionSuccess(UiPathTestReport reportRoot)
    {
        return reportRoot.TestSetExecutions.All(tse => tse.Status == TestSetExecutionStatus.Completed.ToString());
    }

    /// <summary>
    /// Resolves the folder id and the expanded Orchestrator URL before handing the report to the
    /// JUnit converter.
    /// </summary>
    public static async Task ConvertToJUnitReport(UiPathTestReport reportRoot, string outputPath, BaseAuthenticatedOptions options, IOrchestratorConnectionData orchestratorConnectionData)
    {
        var folderId = await orchestratorConnectionData.FolderId();
        var orchestratorUrl = options.ExpandOrchestratorUrl();
        await new JUnitTestReportConverter().Convert(reportRoot, outputPath, orchestratorUrl, folderId);
    }

    /// <summary>
    /// Example: type "junit" gives the default report name for the test set followed by
    /// "_report.xml".
    /// </summary>
    public static string GetTestReportFileName(string testReportType, string testSetDescriptorName)
    {
        var basicReportName = ReportUtil.BuildDefaultReportName(testSetDescriptorName);
        var ext = GetReportFileExtension(testReportType);
        return $"{basicReportName}_report{ext}";
    }

    /// <summary>
    /// Matching ignores case. Any type other than Junit or UiPath throws CommandException.
    /// </summary>
    private static string GetReportFileExtension(string reportType)
    {
        if (string.Equals(reportType, "Junit", StringComparison.OrdinalIgnoreCase))
        {
            return ".xml";
        }

        if(string.Equals(reportType, "UiPath", StringComparison.OrdinalIgnoreCase))
        {
            return ".json";
        }

        throw new CommandException(string.Format(UiPath_Extensions_CommandLine_Core.TestTypeUnsupported, reportType));
    }
    
}
