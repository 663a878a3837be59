/*
 * Ledger message for a test set: numeric id and GUID key, name, description, environment,
 * organization unit, source type, and creator, modifier and deleter user ids with their times.
 * Modification and deletion fields are nullable, so a set never modified or deleted can leave them
 * empty.
 */
using System;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.OrchestratorMessages;

public class LedgerTestSet
{
    public long Id { get; set; }
    public Guid Key { get; set; }
    public string Name { get; set; }
    public long? EnvironmentId { get; set; }
    public long OrganizationUnitId { get; set; }
    public Guid OrganizationUnitKey { get; set; }
    public string Description { get; set; }
    public TestSetSourceType SourceType { get; set; }
    public long? CreatorUserId { get; set; }
    public DateTime CreationTime { get; set; }
    public long? LastModifierUserId { get; set; }
    public DateTime? LastModificationTime { get; set; }
    public long? DeleterUserId { get; set; }
    public DateTime? DeletionTime { get; set; }
}
