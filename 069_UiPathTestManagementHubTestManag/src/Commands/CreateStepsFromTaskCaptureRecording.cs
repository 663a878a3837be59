/*
 * Command carrying only a TestCaseId on top of what CommandBase provides.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

    public class CreateStepsFromTaskCaptureRecording : CommandBase
{
    public Guid TestCaseId { get; set; }
}
