namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Version of the auditing that wrote an audit entry. No part in the build names a member yet;
/// members come with the parts that name them.
/// </summary>
public enum AuditVersion
{
}
