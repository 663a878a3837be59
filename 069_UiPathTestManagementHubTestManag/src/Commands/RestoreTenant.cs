/*
 * Command carrying a tenant id, its organization id, a callback URL, a status string and an update
 * time.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class RestoreTenant : CommandBase
{
    public Guid TenantId { get; set; }

    public string CallbackUrl { get; set; }

    public Guid OrganizationId { get; set; }

    public string Status { get; set; }

    public DateTime UpdatedTime { get; set; }
}
