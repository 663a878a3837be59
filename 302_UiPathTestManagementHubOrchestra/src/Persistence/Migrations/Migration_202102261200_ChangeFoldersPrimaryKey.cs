/*
 * Replaces the integer primary key of tmorch.Folders with a Guid column named Id and moves the two
 * child tables, LinkedTestSets and TestSetExecutions, onto it. Up keeps the old integer key under
 * the name FolderId. It gives every table a new Guid column and joins on the old integer values to
 * carry each child row over to its folder's new Guid. It then makes the columns non-null and
 * rebuilds the keys. Down runs the same mapping in reverse, joining on the Guid to restore the
 * integer columns.
 */
using FluentMigrator;

using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202102261200L)]
    public class Migration_202102261200_ChangeFoldersPrimaryKey : Migration
    {
        public override void Up()
        {
            // The foreign key is dropped first, because SQL Server will not drop PK_Folders while
            // another table still references it.
            Delete.ForeignKey("FK_LinkedTestSets_Folders_FolderId").OnTable("LinkedTestSets")
                .InSchema("tmorch");
            Delete.PrimaryKey("PK_Folders").FromTable("Folders")
                .InSchema("tmorch");

            Alter.Table("Folders")
                .InSchema("tmorch")
                .AddColumn("FolderKey")
                .AsGuid().Nullable();

            // The old key is renamed rather than dropped so its integer values survive, since the
            // later UPDATE joins need them to map child rows to folders.
            Rename.Column("Id").OnTable("Folders").InSchema("tmorch").To("FolderId");

            Alter.Table("Folders")
                .InSchema("tmorch")
                .AddColumn("Id")
                .AsGuid().Nullable();

            // The default covers only rows inserted later, because adding a DEFAULT to an existing
            // column leaves current rows null; the next statement fills those.
            Execute.Sql(@"
                    ALTER TABLE [tmorch].[Folders] ADD CONSTRAINT DF_Folders_Id DEFAULT (dbo.FastGuid(NEWID())) FOR Id
                ");

            // Gives every folder still missing an Id a new Guid, and ISNULL leaves any value
            // already set. The TOP in the derived table is what lets SQL Server accept its ORDER
            // BY.
            Execute.Sql(@"
                    UPDATE [tmorch].[Folders]
                    SET Id = ISNULL(Id, dbo.FastGuid(NEWID()))
                    FROM [tmorch].[Folders] f
                    JOIN (
                      SELECT TOP 1000000000
                        _f.FolderId
                      FROM [tmorch].[Folders] _f
                      WHERE Id IS NULL
                      ORDER BY _f.FolderId
                    ) _f ON _f.FolderId = f.FolderId
                ");

            // The integer column in each child table is moved aside as FolderIdOld, which frees
            // the FolderId name for the new Guid column.
            Rename.Column("FolderId").OnTable("LinkedTestSets")
                .InSchema("tmorch")
                .To("FolderIdOld");

            Rename.Column("FolderId").OnTable("TestSetExecutions")
                .InSchema("tmorch")
                .To("FolderIdOld");

            Alter.Table("LinkedTestSets")
                .InSchema("tmorch")
                .AddColumn("FolderId")
                .AsGuid().Nullable();

            Alter.Table("TestSetExecutions")
                .InSchema("tmorch")
                .AddColumn("FolderId")
                .AsGuid().Nullable();

            // Example: a TestSetExecutions row with FolderIdOld 7 receives the Guid Id of the
            // folder whose FolderId is 7. A child whose FolderIdOld matches no folder keeps a null
            // FolderId.
            Execute.Sql(@"
                 BEGIN 
                    UPDATE [tmorch].[TestSetExecutions]
                    SET [FolderId] = FO.[Id]
                    FROM [tmorch].[TestSetExecutions] as TSE 
                         INNER JOIN [tmorch].[Folders] as FO
                             ON  FO.[FolderId] = TSE.[FolderIdOld]
                    WHERE TSE.[FolderId] IS NULL

                    UPDATE [tmorch].[LinkedTestSets]
                    SET [FolderId] = FO.[Id]
                    FROM [tmorch].[LinkedTestSets] as LTS 
                         INNER JOIN [tmorch].[Folders] as FO
                             ON  FO.[FolderId] = LTS.[FolderIdOld]
                    WHERE LTS.[FolderId] IS NULL
                 END
                ");

            // This alter fails if any child row stayed null above, so every child row must point
            // to an existing folder.
            Alter.Column("FolderId").OnTable("LinkedTestSets")
                .InSchema("tmorch")
                .AsGuid().NotNullable();
            Alter.Column("FolderId").OnTable("TestSetExecutions")
                .InSchema("tmorch")
                .AsGuid().NotNullable();
            Delete.Column("FolderIdOld").FromTable("LinkedTestSets").InSchema("tmorch");
            Delete.Column("FolderIdOld").FromTable("TestSetExecutions").InSchema("tmorch");

            // The column must be non-null before it can carry the primary key, and the fill above
            // leaves no folder without an Id.
            Alter.Column("Id").OnTable("Folders")
                .InSchema("tmorch")
                .AsGuid().NotNullable();

            Create.PrimaryKey("PK_Folders").OnTable("Folders").WithSchema("tmorch")
                .Column("Id");

            // A null name is passed here, while Down drops these keys as
            // FK_LinkedTestSets_FolderId_Folders_Id and FK_TestSetExecutions_FolderId_Folders_Id,
            // so those are the names Down expects.
            MigrationHelper.CreateFk(this, "tmorch", null, "LinkedTestSets", "FolderId", "Folders", "Id");
            MigrationHelper.CreateFk(this, "tmorch", null, "TestSetExecutions", "FolderId", "Folders", "Id");
        }

        public override void Down()
        {
            Delete.ForeignKey("FK_LinkedTestSets_FolderId_Folders_Id").OnTable("LinkedTestSets")
                .InSchema("tmorch");
            Delete.ForeignKey("FK_TestSetExecutions_FolderId_Folders_Id").OnTable("TestSetExecutions")
                .InSchema("tmorch");
            Delete.PrimaryKey("PK_Folders").FromTable("Folders")
                .InSchema("tmorch");
            // This mirrors Up: the Guid columns are moved aside as FolderIdNew, and new Int64
            // FolderId columns are filled by joining Folders.Id against them.
            Rename.Column("FolderId").OnTable("LinkedTestSets")
                .InSchema("tmorch")
                .To("FolderIdNew");
            Rename.Column("FolderId").OnTable("TestSetExecutions")
                .InSchema("tmorch")
                .To("FolderIdNew");
            Alter.Table("LinkedTestSets")
                .InSchema("tmorch")
                .AddColumn("FolderId")
                .AsInt64().Nullable();

            Alter.Table("TestSetExecutions")
                .InSchema("tmorch")
                .AddColumn("FolderId")
                .AsInt64().Nullable();
                
            Execute.Sql(@"
                 BEGIN 
                    UPDATE [tmorch].[TestSetExecutions]
                    SET [FolderId] = FO.[FolderId]
                    FROM [tmorch].[TestSetExecutions] as TSE 
                         INNER JOIN [tmorch].[Folders] as FO
                             ON  FO.[Id] = TSE.[FolderIdNew]
                    WHERE TSE.[FolderId] IS NULL

                    UPDATE [tmorch].[LinkedTestSets]
                    SET [FolderId] = FO.[FolderId]
                    FROM [tmorch].[LinkedTestSets] as LTS 
                         INNER JOIN [tmorch].[Folders] as FO
                             ON  FO.[Id] = LTS.[FolderIdNew]
                    WHERE LTS.[FolderId] IS NULL
                 END
                ");

            // Like in Up, this alter fails if any child row found no folder in the join above.
            Alter.Column("FolderId").OnTable("LinkedTestSets")
                .InSchema("tmorch")
                .AsInt64().NotNullable();
            Alter.Column("FolderId").OnTable("TestSetExecutions")
                .InSchema("tmorch")
                .AsInt64().NotNullable();
            Delete.Column("FolderIdNew").FromTable("LinkedTestSets").InSchema("tmorch");
            Delete.Column("FolderIdNew").FromTable("TestSetExecutions").InSchema("tmorch");

            // Dropping the Guid Id frees the name, so the kept integer FolderId can become Id
            // again and carry the primary key.
            Delete.Column("Id").FromTable("Folders").InSchema("tmorch");

            Rename.Column("FolderId").OnTable("Folders").InSchema("tmorch")
                .To("Id");

            Create.PrimaryKey("PK_Folders").OnTable("Folders").WithSchema("tmorch")
                .Column("Id");

            // Only LinkedTestSets gets a foreign key back here, under the explicit name that Up
            // dropped.
            MigrationHelper.CreateFk(this, "tmorch", "FK_LinkedTestSets_Folders_FolderId", "LinkedTestSets", "FolderId", "Folders", "Id");
            
            Delete.Column("FolderKey").FromTable("Folders").InSchema("tmorch");
        }
    }
}
