/*
 * One error record for a report. It locates a failing test case log by test set, execution, log
 * and test case, and holds its execution type, robot name, error category and message. ToString
 * comes from BaseDto and returns the record as JSON.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Reporting.Abstractions.DTOs;

public class TestCaseLogErrorDto : BaseDto
{
    public Guid TestSetId { get; set; }

    public Guid TestExecutionId { get; set; }

    public Guid TestCaseLogId { get; set; }

    public ExecutionType ExecutionType { get; set; }

    public Guid TestCaseId { get; set; }

    [JsonProperty]
    public string ErrorCategory { get; set; }

    [JsonProperty]
    public string ErrorMessage { get; set; }

    public string RobotName { get; set; }

    /// <summary>
    /// Builds an entry filled with the fallback category and message from Constants, copying the
    /// remaining fields from the log. The test set id comes from the execution, whose TestSetId
    /// must have a value or .Value throws, while the execution id is taken from the log itself.
    /// </summary>
    public static TestCaseLogErrorDto GetDefaultTestCaseLogError(TestExecutionDto tcExecution, TestCaseLogDto tcLog)
    {
        return new TestCaseLogErrorDto
        {
            ErrorCategory = Constants.UnknownErrorCategory,
            ErrorMessage = Constants.UnknownErrorMessage,
            ExecutionType = tcLog.ExecutionType,
            RobotName = tcLog.RobotName,
            TestCaseId = tcLog.TestCaseId,
            TestCaseLogId = tcLog.Id,
            TestExecutionId = tcLog.TestExecutionId,
            TestSetId = tcExecution.TestSetId.Value
        };
    }
}
