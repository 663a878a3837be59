/*
 * Creates tmcore.Settings, a key/value table whose rows may be scoped to a TenantId. A unique
 * constraint and an index cover the Key and TenantId pair. Up uses only Create calls, so
 * AutoReversingMigration can drop them all on rollback.
 */
using FluentMigrator;
using System;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(MigrationTags.Development, MigrationTags.Staging, MigrationTags.Production)]
    [Migration(202009011530)]
    public class Migration_202009011530_Settings : AutoReversingMigration
    {
        public override void Up()
        {
            // A size of int.MaxValue asks FluentMigrator for the largest string type, which lets
            // Value hold unbounded text.
            Create.Table("Settings").InSchema("tmcore")
                .WithColumn("Id").AsGuid().PrimaryKey()
                .WithColumn("Key").AsString().NotNullable()
                .WithColumn("Value").AsString(int.MaxValue)
                .WithColumn("TenantId").AsGuid().Nullable()
                .WithColumn("Created").AsDateTime().NotNullable()
                .WithColumn("CreatedBy").AsGuid().NotNullable()
                .WithColumn("Updated").AsDateTime().NotNullable()
                .WithColumn("UpdatedBy").AsGuid().NotNullable();

            // A key may appear at most once per tenant. Under SQL Server's unique-constraint
            // rules, a null TenantId counts as one value, so only one row per key can lack a
            // tenant.
            Create.UniqueConstraint()
                .OnTable("Settings")
                .WithSchema("tmcore")
                .Columns("Key", "TenantId");

            // The index leads with Key and then TenantId, so lookups by key alone, or by key and
            // tenant, can use it.
            Create.Index()
                .OnTable("Settings").InSchema("tmcore")
                .OnColumn("Key").Ascending()
                .OnColumn("TenantId").Ascending();
        }
    }
}
