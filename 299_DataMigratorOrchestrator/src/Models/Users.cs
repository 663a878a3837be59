using System;

namespace DataMigrator.Orchestrator.Models;

/// <summary>
/// A row of the orchestrator's Users table: the user's key in the identity service and its names,
/// per tenant (none for host users); deleted users stay as rows.
/// </summary>
public class Users
{
    public long Id { get; set; }

    public int? TenantId { get; set; }

    public bool IsDeleted { get; set; }

    public Guid Key { get; set; }

    public string UserName { get; set; }

    public string NormalizedUserName { get; set; }

    public string Name { get; set; }
}
