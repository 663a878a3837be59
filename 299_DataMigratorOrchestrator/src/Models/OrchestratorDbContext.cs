using Microsoft.EntityFrameworkCore;

namespace DataMigrator.Orchestrator.Models;

/// <summary>
/// The source database that the migrator reads; the provider and connection come
/// from the options its callers build.
/// </summary>
public class OrchestratorDbContext : DbContext
{
    public OrchestratorDbContext(DbContextOptions<OrchestratorDbContext> options)
        : base(options)
    {
    }

    public virtual DbSet<Tenants> Tenants { get; set; }

    public virtual DbSet<Users> Users { get; set; }

    public virtual DbSet<UserLogins> UserLogins { get; set; }
}
