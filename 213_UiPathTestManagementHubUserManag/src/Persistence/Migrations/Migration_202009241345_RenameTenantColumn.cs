/*
 * Turns the text Tenant column of tmusr.Users into a GUID column named TenantId, using the
 * injected settings to fill rows that have no tenant. Up backfills, changes the type, then
 * renames. Down changes the type back to nullable text and restores the old name.
 */
using FluentMigrator;
using System;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production")]
    [Migration(202009241345, TransactionBehavior.Default)]
    public class Migration_202009241345_RenameTenantColumn : Migration
    {
        private readonly MigrationSettings _settings;

        /// <summary>
        /// Fails at construction when no settings are supplied, since Up reads the default tenant
        /// key from them.
        /// </summary>
        public Migration_202009241345_RenameTenantColumn(MigrationSettings settings)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public override void Up()
        {
            // Runs before the type change so that no NULL remains. Every existing Tenant value,
            // and the default key, must be text that SQL Server can convert to a GUID.
            Update
                .Table("Users")
                .InSchema("tmusr")
                .Set(new { Tenant = _settings.DefaultTenantKey })
                .Where(new { Tenant = (string)null });

            Alter
                .Column("Tenant")
                .OnTable("Users")
                .InSchema("tmusr")
                .AsGuid();

            Rename
                .Column("Tenant")
                .OnTable("Users")
                .InSchema("tmusr")
                .To("TenantId");
        }

        /// <summary>
        /// Rows backfilled with the default tenant in Up keep that value after rollback; their
        /// original NULL is not restored.
        /// </summary>
        public override void Down()
        {
            Alter
                .Column("TenantId")
                .OnTable("Users")
                .InSchema("tmusr")
                .AsString()
                .Nullable();

            Rename
                .Column("TenantId")
                .OnTable("Users")
                .InSchema("tmusr")
                .To("Tenant");
        }
    }
}
