/*
 * Command that names the tenant to delete by its Id.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class DeleteTenant : CommandBase
{
    public Guid Id { get; set; }
}
