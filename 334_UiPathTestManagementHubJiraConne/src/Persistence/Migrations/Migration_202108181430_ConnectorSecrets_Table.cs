/*
 * Creates tmjira.ConnectionSecrets, which holds secrets tied to a Connections row along with a
 * tenant column and audit columns. Up builds the table, a unique index on CreatedBy and
 * ConnectionId, a foreign key to Connections.Id, and a fast-GUID setup for Id through the shared
 * MigrationHelper. Down removes these extras before it drops the table. The index and key names
 * are kept in fields, so both directions refer to the same objects.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Jira.Connector.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202108181430)]
    [ExcludeFromCodeCoverage]
    public class Migration_202108181430_ConnectorSecrets_Table : Migration
    {
        /// <summary>
        /// Shared by Up and Down, so the index is dropped under the exact name it was created with.
        /// </summary>
        private readonly string IX_ConnectionSecrets_CreatedBy_ConnectionId =
            "IX_ConnectionSecrets_CreatedBy_ConnectionId";

        private readonly string FK_ConnectionSecrets_ConnectionId = "FK_ConnectionSecrets_ConnectionSecrets_ConnectionId";
        public override void Up()
        {
            Create.Table("ConnectionSecrets")
                .InSchema("tmjira")
                .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
                .WithColumn("Secret").AsString().NotNullable()
                .WithColumn("ConnectionId").AsGuid().NotNullable()
                .WithColumn("ValidTill").AsDateTime().Nullable()
                .WithColumn("CreatedBy").AsGuid().NotNullable()
                .WithColumn("Created").AsDateTime().NotNullable()
                .WithColumn("UpdatedBy").AsGuid().Nullable()
                .WithColumn("Updated").AsDateTime().Nullable()
                .WithColumn("TenantId").AsGuid().NotNullable();

            // The unique index allows at most one secret row per creator and connection; a second
            // insert for the same pair fails.
            Create.Index(IX_ConnectionSecrets_CreatedBy_ConnectionId)
                .OnTable("ConnectionSecrets")
                .InSchema("tmjira")
                .OnColumn("CreatedBy").Ascending()
                .OnColumn("ConnectionId")
                .Ascending()
                .WithOptions()
                .Unique();
            
            // Runs after the table is created, because the key is defined on its ConnectionId
            // column.
            MigrationHelper.CreateFk(this, "tmjira", FK_ConnectionSecrets_ConnectionId,
                "ConnectionSecrets", "ConnectionId", "Connections", "Id", true);

            MigrationHelper.AddFastGuidForColumn(this, "tmjira",
                "ConnectionSecrets",  "Id");
        }

        public override void Down()
        {
            // The fast-GUID setup is reverted first, while the table still exists.
            MigrationHelper.RemoveFastGuidForColumn(this, "tmjira",
                "ConnectionSecrets", "Id");
            
            Delete.Index(IX_ConnectionSecrets_CreatedBy_ConnectionId).OnTable("ConnectionSecrets").InSchema("tmjira");
            Delete.ForeignKey(FK_ConnectionSecrets_ConnectionId).OnTable("ConnectionSecrets").InSchema("tmjira");;

            Delete.Table("ConnectionSecrets")
                .InSchema("tmjira");
        }
    }
}
