/*
 * Command carrying a test case result from a project import, with outcome, error flag, timing,
 * executor, detail link and optional defect.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestCaseLogFromProjectImport : CommandBase
{
    public Guid TestCaseId { get; set; }
    public Guid? AutomationId { get; set; }
    public Guid TestExecutionId { get; set; }

    public string VariationId { get; set; }
    public string TestCaseVersion { get; set; }

    public string ExternalTestExecutionId { get; set; }

    public Result Result { get; set; }
    public bool HasError { get; set; }
    /// <summary>
    /// Start and end are nullable, so imports without timing data still fit this command.
    /// </summary>
    public DateTime? ExecutionStart { get; set; }
    public DateTime? ExecutionEnd { get; set; }
    public string ExecutedBy { get; set; }
    public string DetailLink { get; set; }
    public Guid? DefectId { get; set; }
}
