/*
 * Adds an ascending index on the ProjectId column of tmcore.Defects, with no included columns, and
 * removes it again in Down.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202305050506)]
    [ExcludeFromCodeCoverage]
    public class Migration_202305050506_AddNonClusteredIndexToDefectsTable : Migration
    {
        private const string TableName = "Defects";
        private const string SchemaName = "tmcore";
        /// <summary>
        /// The same name is used in Up and Down. Renaming it in only one place would make Down
        /// target an index that does not exist.
        /// </summary>
        private const string IndexName = "IX_Defects_ProjectId";

        public override void Up()
        {
            Create.Index(IndexName)
                .OnTable(TableName)
                .InSchema(SchemaName)
                .OnColumn("ProjectId")
                .Ascending();
        }

        public override void Down()
        {
            Delete.Index(IndexName).OnTable(TableName).InSchema(SchemaName);
        }
    }
}
