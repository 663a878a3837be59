/*
 * Creates the CredentialStores table, then adds two composite indexes through raw SQL; Down
 * removes them in reverse order. The table holds tenant-scoped rows with soft-delete and audit
 * columns, and its annotations register two dynamic filters by name. The index column arrays in Up
 * and Down must stay identical so each drop query targets the index that was created.
 */
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    /// <inheritdoc />
    public partial class Add_CredentialStores_Table : DbMigration
    {
        /// <inheritdoc />
        public override void Up()
        {
            // Id is a bigint identity primary key. Name is required and capped at 50 characters,
            // and AdditionalConfiguration is optional and capped at 1024. The two annotation keys
            // attach the tenant and soft-delete dynamic filter definitions to the table.
            var table = CreateTable(
                "dbo.CredentialStores",
                c => new
                {
                    Id = c.Long(nullable: false, identity: true),
                    TenantId = c.Int(nullable: false),
                    Name = c.String(nullable: false, maxLength: 50),
                    Type = c.Int(nullable: false),
                    AdditionalConfiguration = c.String(maxLength: 1024),
                    IsDeleted = c.Boolean(nullable: false),
                    DeleterUserId = c.Long(),
                    DeletionTime = c.DateTime(),
                    LastModificationTime = c.DateTime(),
                    LastModifierUserId = c.Long(),
                    CreationTime = c.DateTime(nullable: false),
                    CreatorUserId = c.Long(),
                },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiCredentialStore_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiCredentialStore_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id);

            // This index covers TenantId and Name. The two true flags are passed unchanged to the
            // helper, and its SQL runs as-is.
            Sql(SqlCommandsHelpers.GetIndexCreateQuery("CredentialStores", true, true, new[] { "TenantId", "Name" }));
            // This second index spans TenantId, Type and AdditionalConfiguration.
            Sql(SqlCommandsHelpers.GetIndexCreateQuery("CredentialStores", true, true, new[] { "TenantId", "Type", "AdditionalConfiguration" }));
        }

        /// <inheritdoc />
        public override void Down()
        {
            // The indexes are dropped in the reverse order of creation, and before the table. Each
            // call uses the same column list as its create call.
            Sql(SqlCommandsHelpers.GetIndexDropQuery("CredentialStores", true, new[] { "TenantId", "Type", "AdditionalConfiguration" }));
            Sql(SqlCommandsHelpers.GetIndexDropQuery("CredentialStores", true, new[] { "TenantId", "Name" }));

            // The same annotation dictionary as in Up is passed here, so the filter annotations
            // are removed together with the table.
            DropTable("dbo.CredentialStores",
                new Dictionary<string, object>
                {
                    { "DynamicFilter_UiCredentialStore_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiCredentialStore_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
