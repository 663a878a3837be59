/*
 * Command setting the connector SyncStatus of one defect, identified by id.
 */
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateDefectSyncStatus : CommandBase
{
    public Guid Id { get; set; }
    public SyncStatus SyncStatus { get; set; }
}
