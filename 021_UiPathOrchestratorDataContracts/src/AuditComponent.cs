namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// Area of the product that an audit entry belongs to;
/// members come with the parts that name them.
/// </summary>
public enum AuditComponent
{
    MessageTemplate,
    CredentialStoreHosts,
}
