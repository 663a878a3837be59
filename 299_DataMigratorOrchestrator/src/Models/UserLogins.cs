namespace DataMigrator.Orchestrator.Models;

/// <summary>
/// A row of the orchestrator's UserLogins table: the key under which a login provider knows the
/// user, per tenant.
/// </summary>
public class UserLogins
{
    public long Id { get; set; }

    public int TenantId { get; set; }

    public string ProviderKey { get; set; }
}
