/*
 * Adds a byte array Version to a command. Subclasses carry it alongside their entity fields.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;

public class VersionedEntityCommand : CommandBase
{
    public byte[] Version { get; set; }
}
