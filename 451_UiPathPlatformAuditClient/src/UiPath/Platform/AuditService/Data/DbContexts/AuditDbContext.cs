using Microsoft.EntityFrameworkCore;
using UiPath.Platform.AuditService.Data.Entities;

namespace UiPath.Platform.AuditService.Data.DbContexts
{
    /// <summary>
    /// The audit service's database: its audit events.
    /// </summary>
    public class AuditDbContext : DbContext
    {
        public AuditDbContext(DbContextOptions<AuditDbContext> options) : base(options)
        {
        }

        public DbSet<AuditEvent> AuditEvents { get; set; }
    }
}
