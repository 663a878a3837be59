/*
 * Adds an index on tmcore.ObjectLabels keyed by ProjectId then ObjectType, with Name and TenantId
 * as included columns. Down drops it by name.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202305140506)]
    [ExcludeFromCodeCoverage]
    public class Migration_202305140506_AddNonClusteredCoveringIndexToObjectLabelsTable : Migration
    {
        private const string TableName = "ObjectLabels";
        private const string SchemaName = "tmcore";
        private const string IndexName = "IX_ObjectLabels_ProjectId_ObjectType";

        public override void Up()
        {
            // Key order matters. Lookups by ProjectId alone, or by ProjectId and ObjectType, can
            // seek on this index, but lookups by ObjectType alone cannot.
            Create.Index(IndexName)
                .OnTable(TableName)
                .InSchema(SchemaName)
                .OnColumn("ProjectId")
                .Ascending()
                .OnColumn("ObjectType")
                .Ascending()
                .Include(new string[] {
                        "Name",
                        "TenantId",
                    });
        }

        public override void Down()
        {
            Delete.Index(IndexName).OnTable(TableName).InSchema(SchemaName);
        }
    }
}
