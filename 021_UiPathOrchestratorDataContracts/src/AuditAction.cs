namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Action recorded by an audit entry; members come with the parts that name them.
/// </summary>
public enum AuditAction
{
    None,
    Create,
    Update,
    Delete,
    Modified,
    Deleted,
}
