namespace DataMigrator.Orchestrator.Models;

/// <summary>
/// A row of the orchestrator's Tenants table: the tenant's key and the organization (account) it
/// belongs to.
/// </summary>
public class Tenants
{
    public int Id { get; set; }

    public string Key { get; set; }

    public string AccountId { get; set; }
}
