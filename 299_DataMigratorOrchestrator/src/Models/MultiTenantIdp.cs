/*
 * Plain settings object pairing a tenant key with an authority and client id.
 */
namespace DataMigrator.Orchestrator.Models;

public class MultiTenantIdp
{
    public string TenantKey { get; set; }

    public string Authority { get; set; }

    public string ClientId { get; set; }
}
