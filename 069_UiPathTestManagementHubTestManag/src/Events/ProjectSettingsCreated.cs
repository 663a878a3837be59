/*
 * Event message linking a new project settings record Id to its ProjectId.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ProjectSettingsCreated : EventBase
{
    public Guid Id { get; set; }

    public Guid ProjectId { get; set; }
}
