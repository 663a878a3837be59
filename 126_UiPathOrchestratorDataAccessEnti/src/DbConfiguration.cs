using System.Data.Entity.Migrations;
using System.Linq;
using EntityFramework.DynamicFilters;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    /// <summary>
    /// The migrations configuration of the orchestrator's database: the migrations of this
    /// assembly, applied explicitly (never automatically), then the seed.
    /// </summary>
    public sealed class DbConfiguration : DbMigrationsConfiguration<UiPathDbContext>
    {
        private const string DefaultTenantName = "Default";

        public DbConfiguration()
        {
            AutomaticMigrationsEnabled = false;
            MigrationsNamespace = typeof(DbConfiguration).Namespace;
            ContextKey = "UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.DbConfiguration";
        }

        /// <summary>
        /// The admin passwords that the seed gives the host and the Default tenant.
        /// </summary>
        public InitialSeedArguments SeedArguments { get; } = new InitialSeedArguments();

        /// <summary>
        /// The settings that the tenant seed reads.
        /// </summary>
        public ISettingsProvider SettingsProvider { get; set; }

        /// <summary>
        /// Runs after every update: the host's edition, message templates and admin, then the
        /// Default tenant (created when missing) with its admin, roles, folder, feeds and settings.
        /// Each step adds only what is missing.
        /// </summary>
        protected override void Seed(UiPathDbContext context)
        {
            context.DisableAllFilters();

            new DefaultEditionsCreator(context).Create();
            new DefaultMessageTemplatesCreator(context).Create();
            new HostRoleAndUserCreator(context, SeedArguments).Create();

            var tenant = context.Tenants.FirstOrDefault(t => t.TenancyName == DefaultTenantName);
            if (tenant == null)
            {
                tenant = context.Tenants.Add(new UiTenant
                {
                    TenancyName = DefaultTenantName,
                    Name = DefaultTenantName,
                    Key = DevEnvironmentData.GetDefaultTenantKey(DefaultTenantName),
                });
                context.SaveChanges();
            }

            new InitialTenantDbBuilder(context, SeedArguments, tenant, SettingsProvider).Create();
        }
    }
}
