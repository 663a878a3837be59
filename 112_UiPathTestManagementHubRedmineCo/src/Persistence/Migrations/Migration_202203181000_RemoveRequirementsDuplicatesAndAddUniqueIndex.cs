/*
 * Removes duplicate requirement links, then adds a unique index over connection, project and
 * Redmine id. Rollback drops only the index, so the deleted rows are not restored.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Persistence.Migrations;

using System.Diagnostics.CodeAnalysis;

using FluentMigrator;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202203181000L)]
[ExcludeFromCodeCoverage]
public class Migration_202203181000_RemoveRequirementsDuplicatesAndAddUniqueIndex : Migration
{
    private const string UniqueIndexRequirements = "UX_RequirementConnectionProjectRedmineId";

    public override void Up()
    {
        // Keeps the row with the smallest Id in each connection, project and Redmine id group. For
        // example, three rows sharing those values leave one. Rows with a null TmProjectId group
        // together. The delete runs first so the index is built over deduplicated data.
        this.Execute.Sql(@"DELETE FROM [tmredmine].[Requirements]
WHERE [Id] NOT IN
(
SELECT MIN(r.Id)
FROM [tmredmine].[Requirements] r
GROUP BY r.ConnectionId,r.TmProjectId, r.RedmineId
)");

        this.Create.Index(UniqueIndexRequirements)
          .OnTable("Requirements").InSchema("tmredmine")
          .OnColumn("ConnectionId").Unique()
          .OnColumn("TmProjectId").Unique()
          .OnColumn("RedmineId").Unique();
    }

    public override void Down()
    {
        this.Delete.Index(UniqueIndexRequirements)
            .OnTable("Requirements").InSchema("tmredmine");
    }
}
