namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Area of the product that an audit entry belongs to. No part in the build names a member yet;
/// members come with the parts that name them.
/// </summary>
public enum AuditComponent
{
}
