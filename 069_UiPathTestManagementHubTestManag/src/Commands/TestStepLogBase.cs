/*
 * Shared fields of a test step log command: the owning test case log, an optional step and order,
 * a result, a comment, two flags and the step's text.
 */
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class TestStepLogBase : CommandBase
{
    public Guid? TestStepId { get; set; }
    public Guid TestCaseLogId { get; set; }
    public Guid Id { get; set; }
    public int? OrderNo { get; set; }
    /// <summary>
    /// Result starts as None and Comment as an empty string, so a new log has no result and no null
    /// comment.
    /// </summary>
    public Result Result { get; set; } = Result.None;
    public string Comment { get; set; } = string.Empty;
    public bool HasError { get; set; } = false;
    public bool HasAttachment { get; set; } = false;
    public string ActionType { get; set; }
    public string Description { get; set; }
    public string ExpectedResult { get; set; }
    public string ClipboardData { get; set; }
}
