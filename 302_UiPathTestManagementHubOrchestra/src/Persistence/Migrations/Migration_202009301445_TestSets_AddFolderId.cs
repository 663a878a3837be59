/*
 * Gives every test set a non-null FolderId in three ordered steps. It adds the column as nullable
 * so existing rows accept it, backfills it, and then makes it NOT NULL, which would fail if any
 * row were still NULL.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202009301445, TransactionBehavior.None)]
public class Migration_202009301445_TestSets_AddFolderId : FluentMigrator.Migration
{
    public override void Up()
    {
        Create.Column("FolderId")
            .OnTable("TestSets")
            .InSchema("tmorch")
            .AsInt64()
            .Nullable();

        AddFolderIdForExistingTestSets();

        Alter.Column("FolderId")
            .OnTable("TestSets")
            .InSchema("tmorch")
            .AsInt64()
            .NotNullable();
    }

    public override void Down()
    {
        Delete.Column("FolderId").FromTable("TestSets").InSchema("tmorch");
    }

    private void AddFolderIdForExistingTestSets()
    {
        // Copies the FolderId from a matching test set execution. If a test set has several
        // executions, SQL Server takes the FolderId of one of them, with no defined order.
        var updateFolderSql = $"""

                               UPDATE ts
                               SET ts.FolderId = tse.FolderId
                               FROM tmorch.TestSets ts
                                   INNER JOIN tmorch.TestSetExecutions tse ON ts.Id = tse.TestSetId
                               """;

        Execute.Sql(updateFolderSql);

        // Test sets with no execution still have NULL after the join, so this sets them to 0. The
        // null in Where becomes an IS NULL test.
        Update.Table("TestSets")
            .InSchema("tmorch")
            .Set(new { FolderId = 0L })
            .Where(new { FolderId = (long?)null });
    }

}
