/*
 * Base for ledger events, giving each one the organization unit's numeric id and GUID key.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.OrchestratorMessages;

public abstract class BaseLedgerEvent
{
    public long OrganizationUnitId { get; set; }

    public Guid OrganizationUnitKey { get; set; }
}
