/*
 * Command closing one test case within a test execution, carrying its result, error flag, detail
 * link and step logs.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class FinishTestCaseExecution : CommandBase
{
    public Guid TestCaseId { get; set; }
    public Guid TestExecutionId { get; set; }
    public Result Result { get; set; }
    public bool HasError { get; set; }
    public string DetailLink { get; set; }
    public IEnumerable<TestStepLogDto> TestStepLogs { get; set; }
    /// <summary>
    /// A plain flag with no initializer, so it is false when omitted.
    /// </summary>
    public bool AllowExternalEntity { get; set; }
}
