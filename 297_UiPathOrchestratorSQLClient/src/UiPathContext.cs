/*
 * Defines the Entity Framework Core context for the webhook tables on SQL Server. The constructor
 * takes the connection string from options. When a ConfigCryptoProvider is supplied, it tries to
 * decrypt that string and keeps the raw value if decryption throws. OnConfiguring applies the
 * string only when no options were configured elsewhere, and it makes queries untracked by
 * default. OnModelCreating maps WebhookEvents with a composite key and a many-to-one link to
 * Webhooks, and sets the column limits and index names for both tables.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;
using UiPath.ConfigCrypto.Provider;

namespace UiPath.Orchestrator.SQL.Client
{
    public class UiPathContext : DbContext
    {
        private string _connectionString;

        public UiPathContext(IOptions<OrchestratorSqlClientSettings> settings, ConfigCryptoProvider cryptoProvider = null)
        {
            SetConnectionString(settings.Value.ConnectionString, cryptoProvider);
        }

        public virtual DbSet<WebhookEvents> WebhookEvents { get; set; }
        public virtual DbSet<Webhooks> Webhooks { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (!optionsBuilder.IsConfigured)
            {
                optionsBuilder.UseSqlServer(_connectionString);
                // Loaded entities are not change-tracked, so reads through this context are not
                // saved back unless they are attached.
                optionsBuilder.UseQueryTrackingBehavior(QueryTrackingBehavior.NoTracking);
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "2.2.6-servicing-10079");

            modelBuilder.Entity<WebhookEvents>(entity =>
            {
                entity.HasKey(e => new { e.Id, e.WebhookId })
                    .HasName("PK_dbo.WebhookEvents");

                // A webhook can list a given event type at most once.
                entity.HasIndex(e => new { e.WebhookId, e.EventType })
                    .HasName("UQ_Webhook_EventType")
                    .IsUnique();

                entity.Property(e => e.Id).ValueGeneratedOnAdd();

                entity.Property(e => e.EventType)
                    .IsRequired()
                    .HasMaxLength(50);

                entity.HasOne(d => d.Webhook)
                    .WithMany(p => p.WebhookEvents)
                    .HasForeignKey(d => d.WebhookId)
                    .HasConstraintName("FK_dbo.WebhookEvents_dbo.Webhooks_WebhookId");
            });

            modelBuilder.Entity<Webhooks>(entity =>
            {
                // This index covers the tenant and deletion flag, which GetSubscribersAsync
                // filters on.
                entity.HasIndex(e => new { e.TenantId, e.IsDeleted })
                    .HasName("IX_Tenant");

                entity.Property(e => e.CreationTime).HasColumnType("datetime");

                entity.Property(e => e.DeletionTime).HasColumnType("datetime");

                entity.Property(e => e.LastModificationTime).HasColumnType("datetime");

                entity.Property(e => e.Secret).HasMaxLength(100);

                entity.Property(e => e.Url)
                    .IsRequired()
                    .HasMaxLength(2000);
            });
        }

        private void SetConnectionString(string connectionString, ConfigCryptoProvider cryptoProvider)
        {
            // This is assigned first so that the plain value stands when no provider is given or
            // decryption throws.
            _connectionString = connectionString;

            if (cryptoProvider == null)
                return;

            try
            {
                _connectionString = cryptoProvider.SymmetricDecrypt(connectionString);
            }
            catch
            {
                // ignored - the connection string is not encrypted
            }
        }
    }
}
