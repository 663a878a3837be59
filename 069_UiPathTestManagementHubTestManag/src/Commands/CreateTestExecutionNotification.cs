/*
 * Notification command describing a test execution's id, name, status, source, finish time,
 * project and run number, built on MayBeUserAwareCommandBase.
 */
using System;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateTestExecutionNotification : MayBeUserAwareCommandBase, IProjectAware
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public TestExecutionStatus Status { get; set; }

    [JsonProperty]
    public Source Source { get; set; }

    [JsonProperty]
    public DateTime? ExecutionFinished { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }

    [JsonProperty]
    public int RunId { get; set; }

    /// <summary>
    /// Overridden here to carry JsonProperty; both ids stay nullable, so a notification may have no
    /// user or tenant.
    /// </summary>
    [JsonProperty]
    public override Guid? UserId { get; set; }

    [JsonProperty]
    public override Guid? TenantId { get; set; }
}
