using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Reporting.Abstractions;
using UiPath.TestManagementHub.Reporting.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.Reporting.Abstractions.DTOs;
using UiPath.TestManagementHub.Reporting.Abstractions.Enums;
using UiPath.TestManagementHub.Reporting.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using Xunit;

namespace Enterprise.Tests.P242;

public class ReportingAbstractionsTests
{
    private static InsightsRequestContext NewContext() => new()
    {
        AccumulatedTestCaseResults = new AccumulatedTestCaseResultsDto(),
        AccumulatedTestExecutionResults = new AccumulatedTestExecutionResultsDto(),
        TestCaseLogErrors = new List<TestCaseLogErrorDto>(),
        TestCaseResultsByTestCaseId = new Dictionary<Guid, AccumulatedTestCaseResultsDto>(),
    };

    private static TestCaseLogDto Log(Guid testCase, Guid execution, Result result, ExecutionType type, bool hasError = false) =>
        new() { Id = Guid.NewGuid(), TestCaseId = testCase, TestExecutionId = execution, Result = result, ExecutionType = type, HasError = hasError, RobotName = "robot-1" };

    [Fact]
    public void ContextTalliesResultsTypesAndFailedExecutionsPerTestSet()
    {
        var context = NewContext();
        Guid testSet = Guid.NewGuid(), caseA = Guid.NewGuid(), caseB = Guid.NewGuid();
        var passing = new TestExecutionDto { Id = Guid.NewGuid(), TestSetId = testSet };
        var failing = new TestExecutionDto { Id = Guid.NewGuid(), TestSetId = testSet };
        var erroring = new TestExecutionDto { Id = Guid.NewGuid(), TestSetId = testSet };

        context.SetTestCaseExecutionData(passing, Log(caseA, passing.Id, Result.Passed, ExecutionType.Automated));
        context.SetTestCaseExecutionData(passing, Log(caseB, passing.Id, Result.None, ExecutionType.Manual));
        var failedLog = Log(caseA, failing.Id, Result.Failed, ExecutionType.Automated);
        var error = TestCaseLogErrorDto.GetDefaultTestCaseLogError(failing, failedLog);
        context.SetTestCaseExecutionData(failing, failedLog, error);
        // A passed log that reported an error still marks its execution failed; None-typed runs are not counted by type.
        context.SetTestCaseExecutionData(erroring, Log(caseB, erroring.Id, Result.Passed, ExecutionType.None, hasError: true));

        var totals = context.AccumulatedTestCaseResults;
        Assert.Equal((2, 1, 1, 1, 2), (totals.Passed, totals.Failed, totals.NoResult, totals.Manual, totals.Automated));
        Assert.Equal((1, 1, 0), (context.TestCaseResultsByTestCaseId[caseA].Passed, context.TestCaseResultsByTestCaseId[caseA].Failed, context.TestCaseResultsByTestCaseId[caseA].NoResult));
        Assert.Equal((1, 1), (context.TestCaseResultsByTestCaseId[caseB].Passed, context.TestCaseResultsByTestCaseId[caseB].NoResult));
        Assert.Equal(new HashSet<Guid> { failing.Id, erroring.Id }, context.AccumulatedTestExecutionResults.FailedTestExecutionIds);
        Assert.Equal(new HashSet<Guid> { passing.Id, failing.Id, erroring.Id }, context.AccumulatedTestExecutionResults.TestExecutionsByTestSetId[testSet]);
        Assert.Same(error, Assert.Single(context.TestCaseLogErrors));

        context.Dispose();
        Assert.Null(context.TestCaseLogErrors);
        Assert.Null(context.AccumulatedTestExecutionResults);
    }

    [Fact]
    public void DefaultLogErrorNamesAnUnknownErrorAndNeedsTheTestSet()
    {
        var execution = new TestExecutionDto { Id = Guid.NewGuid(), TestSetId = Guid.NewGuid() };
        var log = Log(Guid.NewGuid(), execution.Id, Result.Failed, ExecutionType.Manual);

        var error = TestCaseLogErrorDto.GetDefaultTestCaseLogError(execution, log);

        Assert.Equal((Constants.UnknownErrorCategory, Constants.UnknownErrorMessage), (error.ErrorCategory, error.ErrorMessage));
        Assert.Equal((execution.TestSetId.Value, execution.Id, log.Id, log.TestCaseId, "robot-1", ExecutionType.Manual),
            (error.TestSetId, error.TestExecutionId, error.TestCaseLogId, error.TestCaseId, error.RobotName, error.ExecutionType));
        Assert.Throws<InvalidOperationException>(() => TestCaseLogErrorDto.GetDefaultTestCaseLogError(new TestExecutionDto(), log));
        Assert.Throws<InvalidOperationException>(() => NewContext().SetTestCaseExecutionData(new TestExecutionDto(), log));
    }

    [Fact]
    public void RequestsTravelWithStatusAndReportTypeNames()
    {
        var filter = JsonConvert.DeserializeObject<InsightsFilteredRequestModel>("{\"reportTypes\":[1],\"status\":\"InProgress\"}");
        Assert.Equal(new[] { InsightsReportType.TestResultsFailedTestsReport }, filter.InsightsReportTypes);
        Assert.Equal(Status.InProgress, filter.Status);

        var request = JObject.Parse(JsonConvert.SerializeObject(new InsightsRequestDto { ReportType = InsightsReportType.TestResultsFailedTestsReport, Status = Status.Completed }));
        Assert.Equal(("TestResultsFailedTestsReport", "Completed"), ((string)request["ReportType"], (string)request["Status"]));

        var results = JObject.Parse(new TestResultsDto { NoResult = 2, NotExecuted = 3 }.ToString());
        Assert.Equal((2, 3), ((int)results["noResult"], (int)results["notExecuted"]));
    }
}
