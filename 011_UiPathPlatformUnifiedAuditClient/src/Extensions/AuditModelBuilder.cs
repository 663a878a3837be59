/*
 * Extension on the EF Core ModelBuilder that sets the audit event entity's key and two indexes and
 * keys the version entity on its value. It then seeds one version row holding 1.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore.Entities;

namespace UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore.Extensions
{
    public static class AuditModelBuilder
    {
        public static void AddAuditModel(this ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<UnifiedAuditEvent>(option =>
            {
                // Primary key
                option.HasKey(e => e.Id);

                // Indexes
                option
                    .HasIndex(e => new { e.CreatedOn })
                .HasDatabaseName("IX_TransitoryAuditEvents_CreatedOn");

                option
                    .HasIndex(e => e.State)
                .HasDatabaseName("IX_State");
            });

            modelBuilder.Entity<UnifiedAuditClientVersion>(option =>
            {
                // By EF Core convention an integer key would be generated by the database; turning
                // that off stores the seeded 1, or any value a caller sets, exactly as given.
                option.Property(e => e.Version).ValueGeneratedNever();
                // Primary key
                option.HasKey(e => e.Version);
            });

            // Migrations insert this seed row, and HasData requires each seeded row to carry its
            // key value, here 1.
            modelBuilder.Entity<UnifiedAuditClientVersion>().HasData(new UnifiedAuditClientVersion { Version = 1 });
        }
    }
}
