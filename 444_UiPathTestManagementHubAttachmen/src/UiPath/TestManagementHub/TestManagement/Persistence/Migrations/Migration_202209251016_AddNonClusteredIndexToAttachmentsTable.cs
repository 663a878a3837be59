/*
 * Creates a composite index on tmatt.Attachments over TenantId then ObjectId, both ascending. Down
 * drops the index by the same name, table and schema, so the shared constants keep Up and Down in
 * step.
 */
using FluentMigrator;

using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// Adds an index to the Attachments table.
    /// </summary>
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202209251016)]
    [ExcludeFromCodeCoverage]
    public class Migration_202209251016_AddNonClusteredIndexToAttachmentsTable : Migration
    {
        private const string TableName = "Attachments";
        private const string SchemaName = "tmatt";
        private const string IndexName = "IX_Attachments_TenantId_ObjectId";

        /// <inheritdoc />
        public override void Up()
        {
            // With TenantId first, queries filtering on TenantId alone, or on TenantId and
            // ObjectId together, can seek this index. Queries on ObjectId alone cannot.
            Create.Index(IndexName)
                  .OnTable(TableName).InSchema(SchemaName)
                  .OnColumn("TenantId").Ascending()
                  .OnColumn("ObjectId").Ascending();
        }

        /// <inheritdoc />
        public override void Down()
        {
            Delete.Index(IndexName).OnTable(TableName).InSchema(SchemaName);
        }
    }
}
