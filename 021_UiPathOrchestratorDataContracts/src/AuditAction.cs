namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Action recorded by an audit entry. No part in the build names a member yet; members come with
/// the parts that name them.
/// </summary>
public enum AuditAction
{
}
