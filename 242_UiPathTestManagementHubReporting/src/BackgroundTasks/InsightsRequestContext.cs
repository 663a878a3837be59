/*
 * Accumulates test-case outcomes for one insights report request. Each call to
 * SetTestCaseExecutionData records one test case log in four places: its test case's counters, its
 * test set's list of executions, the overall totals, and, when supplied, the error list. The four
 * aggregate properties start as null and must be assigned by the caller before the first call.
 * IsError, ErrorMessage, AttachmentId and InsightsReportFileName carry the outcome of the request,
 * and Dispose drops the collected data.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;

public sealed class InsightsRequestContext : IDisposable
{
    public bool IsError { get; set; }

    public string ErrorMessage { get; set; }

    public Guid? AttachmentId { get; set; }

    public string InsightsReportFileName { get; set; }

    public AccumulatedTestCaseResultsDto AccumulatedTestCaseResults { get; set; }

    public AccumulatedTestExecutionResultsDto AccumulatedTestExecutionResults { get; set; }

    public IList<TestCaseLogErrorDto> TestCaseLogErrors { get; set; }

    public Dictionary<Guid, AccumulatedTestCaseResultsDto> TestCaseResultsByTestCaseId { get; set; }

    /// <summary>
    /// Precondition: testExecution.TestSetId must have a value, or .Value throws
    /// InvalidOperationException. A log whose Result is Passed but whose HasError is true still
    /// counts as Passed in the counters, yet it marks its execution as failed.
    /// </summary>
    public void SetTestCaseExecutionData(TestExecutionDto testExecution, TestCaseLogDto testCaseLog, TestCaseLogErrorDto testCaseLogError = null)
    {
        // The keys are ensured before indexing because the next lines and ProcessTestCaseLogResult
        // index both dictionaries directly by these ids.
        TestCaseResultsByTestCaseId.EnsureDefaultEntryInDictionary(testCaseLog.TestCaseId);
        AccumulatedTestExecutionResults.TestExecutionsByTestSetId.EnsureDefaultEntryInDictionary(testExecution.TestSetId.Value);
        AccumulatedTestExecutionResults.TestExecutionsByTestSetId[testExecution.TestSetId.Value].Add(testExecution.Id);

        ProcessTestCaseLogResult(testCaseLog);
        ProcessTestCaseLogExecutionType(testCaseLog);

        // FailedTestExecutionIds is a HashSet, so two failing logs from the same execution add
        // that execution's id only once.
        if (testCaseLog.Result == Result.Failed || testCaseLog.HasError)
        {
            AccumulatedTestExecutionResults.FailedTestExecutionIds.Add(testExecution.Id);
        }

        if(testCaseLogError != null)
        {
            TestCaseLogErrors.Add(testCaseLogError);
        }
    }

    /// <summary>
    /// IsError, AttachmentId and InsightsReportFileName keep their values. After this,
    /// SetTestCaseExecutionData would hit the nulled references.
    /// </summary>
    public void Dispose()
    {
        ErrorMessage = null;
        AccumulatedTestCaseResults = null;

        AccumulatedTestExecutionResults = null;

        TestCaseLogErrors?.Clear();
        TestCaseLogErrors = null;

        TestCaseResultsByTestCaseId?.Clear();
        TestCaseResultsByTestCaseId = null;
    }

    private void ProcessTestCaseLogResult(TestCaseLogDto testCaseLog)
    {
        // A Result other than Failed, Passed or None changes no counter, in the totals or per test
        // case.
        switch (testCaseLog.Result)
        {
            case Result.Failed:
                AccumulatedTestCaseResults.Failed++;
                TestCaseResultsByTestCaseId[testCaseLog.TestCaseId].Failed++;
                break;
            case Result.Passed:
                AccumulatedTestCaseResults.Passed++;
                TestCaseResultsByTestCaseId[testCaseLog.TestCaseId].Passed++;
                break;
            case Result.None:
                AccumulatedTestCaseResults.NoResult++;
                TestCaseResultsByTestCaseId[testCaseLog.TestCaseId].NoResult++;
                break;
        }
    }

    private void ProcessTestCaseLogExecutionType(TestCaseLogDto testCaseLog)
    {
        switch (testCaseLog.ExecutionType)
        {
            case Common.Enums.ExecutionType.Manual:
                AccumulatedTestCaseResults.Manual++;
                break;
            case Common.Enums.ExecutionType.Automated:
                AccumulatedTestCaseResults.Automated++;
                break;
        }
    }
}
