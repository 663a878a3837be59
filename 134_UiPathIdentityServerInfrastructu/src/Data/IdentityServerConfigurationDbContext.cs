/*
 * Extends the IdentityServer4 configuration store with robot properties, each linked one-to-one to
 * a client secret, and exposes client secrets and client properties as sets. A constructor flag,
 * read in OnConfiguring, can turn off EF Core's warning about pending model changes. The base
 * model is built first, and then the robot entity and a unique index on secrets are added.
 */
using Microsoft.EntityFrameworkCore;
using IdentityServer4.EntityFramework.DbContexts;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.EntityFramework.Options;

namespace UiPath.IdentityServer.Infrastructure.Data
{
    /// <inheritdoc />
    public class IdentityServerConfigurationDbContext : ConfigurationDbContext<IdentityServerConfigurationDbContext>
    {
        public DbSet<RobotProperties> RobotProperties { get; set; }
        public DbSet<ClientSecret> ClientSecrets { get; set; }

        public DbSet<ClientProperty> ClientProperties { get; set; }

        /// <summary>
        /// The default is true, and only the three-argument constructor changes it. It is readonly,
        /// so the value is fixed for each context instance.
        /// </summary>
        private readonly bool _logWarningForMissingMigration = true;

        public IdentityServerConfigurationDbContext(DbContextOptions<IdentityServerConfigurationDbContext> options, ConfigurationStoreOptions storeOptions)
            : base(options, storeOptions)
        {
        }

        /// <summary>
        /// With logWarningForMissingMigration false, the warning that the model has changes no
        /// migration holds is not raised for this context.
        /// </summary>
        public IdentityServerConfigurationDbContext(DbContextOptions<IdentityServerConfigurationDbContext> options, ConfigurationStoreOptions storeOptions, bool logWarningForMissingMigration)
            : base(options, storeOptions)
        {
            _logWarningForMissingMigration = logWarningForMissingMigration;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            base.OnConfiguring(optionsBuilder);
            // OnConfiguring runs after the constructor, so the flag already holds its final value
            // when it is read here.
            if (!_logWarningForMissingMigration)
            {
                optionsBuilder.ConfigureWarnings(w => w.Ignore(Microsoft.EntityFrameworkCore.Diagnostics.RelationalEventId.PendingModelChangesWarning));
            }
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Entity<RobotProperties>(option =>
            {
                // ClientSecretId is both the key and the foreign key, so each client secret has at
                // most one RobotProperties row.
                option.HasKey(properties => properties.ClientSecretId);
                option.Property(col => col.ClientSecretId).IsRequired();
                option.Property(col => col.RobotUserKey).IsRequired();
                option.Property(col => col.PartitionId).IsRequired();
                // This index is not unique, so several secrets may share one RobotUserKey.
                option.HasIndex(col => col.RobotUserKey);
                option.HasOne(col => col.ClientSecret).WithOne().HasForeignKey<RobotProperties>(properties => properties.ClientSecretId);
            });

            modelBuilder.Entity<ClientSecret>(option =>
            {
                // One client cannot hold the same secret value twice, though different clients
                // may.
                option.HasIndex(col => new { col.ClientId, col.Value }).IsUnique();
            });
        }
    }
}
