/*
 * Carries the ID of the connection that one requirements polling run syncs.
 */
using System;

namespace UiPath.TestManagementHub.Redmine.Connector.BackgroundTasks;

public class RedminePollingSyncArgs
{
    public Guid ConnectionId { get; set; }
}
