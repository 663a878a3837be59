/*
 * Adds a foreign key from tmorch.LinkedTestSets.FolderId to tmorch.Folders.Id through the shared
 * MigrationHelper. Down drops the key by the name stored in the field, so both directions must use
 * that field.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202010281425, TransactionBehavior.None)]
public class Migration_202010281425_Add_Missing_FKs : FluentMigrator.Migration
{
    private readonly string _fKLinkedTestSetsFolders = "FK_LinkedTestSets_Folders_FolderId";

    public override void Up()
    {
        MigrationHelper.CreateFk(this, "tmorch", _fKLinkedTestSetsFolders,
            "LinkedTestSets", "FolderId",
            "Folders", "Id",
            false);
    }

    public override void Down()
    {
        Delete.ForeignKey(_fKLinkedTestSetsFolders).OnTable("LinkedTestSets").InSchema("tmorch");
    }
}
