/*
 * Command overriding a test case log's result with a reason; CurrentResult starts at Result.None
 * and update details are optional.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestResultOverride : CommandBase
{
    public Guid TestCaseLogId { get; set; }
    public string Reason { get; set; }
    public Result CurrentResult { get; set; } = Result.None;
    public DateTime? Updated { get; set; }
    public Guid? UpdatedBy { get; set; }
}
