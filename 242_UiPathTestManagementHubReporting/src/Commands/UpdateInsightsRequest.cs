/*
 * Command that changes an insights request by Id. Every other field is nullable and starts as
 * null, so an instance built with only Id and Status leaves the rest null.
 */
using System;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Reporting.Abstractions.Commands;

public class UpdateInsightsRequest : CommandBase
{
    public Guid Id { get; set; }

    public Status? Status { get; set; }

    public DateTime? ExecutionStarted { get; set; } = null;

    public DateTime? ExecutionFinished { get; set; } = null;

    public Guid? AttachmentId { get; set; } = null;

    public string FileName { get; set; } = null;
}
