/*
 * Command updating a tenant move step by id, setting its name, state and arguments as strings.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTenantMoveStep : CommandBase
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public string State { get; set; }
    public string Arguments { get; set; }
}
