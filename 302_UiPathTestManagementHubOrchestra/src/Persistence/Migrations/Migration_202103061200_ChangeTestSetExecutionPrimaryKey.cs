/*
 * Replaces the key of tmorch.TestSetExecutions with a new GUID Id and repoints the child tables
 * TestExecutions and TestCaseExecutions at it. Up drops the foreign key and primary key, keeps the
 * old key under the name TestSetExecutionId, and fills the new Id. It then copies that Id into
 * fresh child columns by joining on the old key, drops the old child columns and rebuilds the
 * primary and foreign keys on Id. Down walks the same path backwards, mapping each GUID back to
 * the retained old key. Every copy must run before the column it joins on is dropped.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations;

[Migration(202103061200)]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
public class Migration_202103061200_ChangeTestSetExecutionPrimaryKey : Migration
{
    public override void Up()
    {
        // The foreign key references this primary key, and SQL Server will not drop a primary key
        // that a foreign key still points to, so the foreign key goes first.
        Delete.ForeignKey("FK_TestCaseExecutions_test_set_execution_id_TestSetExecutions_id")
          .OnTable("TestCaseExecutions").InSchema("tmorch");
        Delete.PrimaryKey("PK_TestSetExecutions").FromTable("TestSetExecutions")
            .InSchema("tmorch");
        // The old key is kept rather than dropped, because the child updates below and Down both
        // join on it.
        Rename.Column("Id").OnTable("TestSetExecutions").InSchema("tmorch").To("TestSetExecutionId");

        //add in new guid Id!
        Alter.Table("TestSetExecutions").InSchema("tmorch").AddColumn("Id").AsGuid().Nullable();
        // The default covers rows inserted later; existing rows still hold NULL in this column
        // until the next statement fills them.
        Execute.Sql(@"
                    ALTER TABLE [tmorch].[TestSetExecutions] ADD CONSTRAINT DF_TestSetExecutions_Id DEFAULT (dbo.FastGuid(NEWID())) FOR Id
                ");
        // ISNULL leaves any Id already set untouched. SQL Server accepts ORDER BY in a derived
        // table only together with TOP, so the large TOP lets the subquery stay ordered by the old
        // key.
        Execute.Sql(@"
                    UPDATE [tmorch].[TestSetExecutions]
                    SET Id = ISNULL(Id, dbo.FastGuid(NEWID()))
                    FROM [tmorch].[TestSetExecutions] tse
                    JOIN (
                      SELECT TOP 1000000000
                        _tse.TestSetExecutionId
                      FROM [tmorch].[TestSetExecutions] _tse
                      WHERE Id IS NULL
                      ORDER BY _tse.TestSetExecutionId
                    ) _tse ON _tse.TestSetExecutionId = tse.TestSetExecutionId
                ");

        //rename older ids
        Rename.Column("TestSetExecutionId").OnTable("TestExecutions").InSchema("tmorch")
            .To("TestSetExecutionIdOld");
        // Each old column is renamed before a new column of the same name is added, which would
        // otherwise collide.
        Rename.Column("TestSetExecutionId").OnTable("TestCaseExecutions").InSchema("tmorch")
            .To("TestSetExecutionIdOld");

        //add new TestSetExecutionId columns
        Alter.Table("TestExecutions").InSchema("tmorch").AddColumn("TestSetExecutionId")
            .AsGuid().Nullable();
        Alter.Table("TestCaseExecutions").InSchema("tmorch").AddColumn("TestSetExecutionId")
            .AsGuid().Nullable();

        // Each child row gets the GUID of the set execution whose old key equals its renamed
        // column. A TestCaseExecutions row with no match keeps NULL, and the NOT NULL alter below
        // then fails.
        Execute.Sql(@"
                 BEGIN 
                    UPDATE [tmorch].[TestExecutions]
                    SET [TestSetExecutionId] = TSE.[Id]
                    FROM [tmorch].[TestExecutions] as TE 
                         INNER JOIN [tmorch].[TestSetExecutions] as TSE
                             ON  TSE.[TestSetExecutionId] = TE.[TestSetExecutionIdOld]
                    WHERE TE.[TestSetExecutionId] IS NULL

                    UPDATE [tmorch].[TestCaseExecutions]
                    SET [TestSetExecutionId] = TSE.[Id]
                    FROM [tmorch].[TestCaseExecutions] as TCE 
                         INNER JOIN [tmorch].[TestSetExecutions] as TSE
                             ON  TSE.[TestSetExecutionId] = TCE.[TestSetExecutionIdOld]
                    WHERE TCE.[TestSetExecutionId] IS NULL
                 END
                ");

        //reapply constraints
        Alter.Column("TestSetExecutionId").OnTable("TestCaseExecutions").InSchema("tmorch")
            .AsGuid().NotNullable();

        //remove deprecated column
        Delete.Column("TestSetExecutionIdOld").FromTable("TestExecutions").InSchema("tmorch");
        Delete.Column("TestSetExecutionIdOld").FromTable("TestCaseExecutions")
            .InSchema("tmorch");
        // A primary key column must be NOT NULL, so this alter precedes the key creation; it
        // succeeds because the fill above gave every row an Id.
        Alter.Column("Id").OnTable("TestSetExecutions").InSchema("tmorch")
            .AsGuid().NotNullable();

        Create.PrimaryKey("PK_TestSetExecutions").OnTable("TestSetExecutions")
            .WithSchema("tmorch").Column("Id");

        //constraint rebuildups
        MigrationHelper.CreateFk(this, schema: "tmorch",
            fkName: null,
            fromTable: "TestCaseExecutions",
            fromColumn: "TestSetExecutionId",
            toTable: "TestSetExecutions",
            toColumn: "Id");
    }

    /// <summary>
    /// The GUID Id stays until the child tables have their old-style values copied back, and only
    /// once it is deleted can the retained TestSetExecutionId be renamed to Id.
    /// </summary>
    public override void Down()
    {
        //skip removal of default constraint - assume it's not there
        Delete.ForeignKey("FK_TestCaseExecutions_TestSetExecutionId_TestSetExecutions_Id")
            .OnTable("TestCaseExecutions").InSchema("tmorch");
        Delete.PrimaryKey("PK_TestSetExecutions").FromTable("TestSetExecutions")
            .InSchema("tmorch");

        //rename new ids
        Rename.Column("TestSetExecutionId").OnTable("TestExecutions").InSchema("tmorch")
            .To("TestSetExecutionIdNew");
        Rename.Column("TestSetExecutionId").OnTable("TestCaseExecutions").InSchema("tmorch")
            .To("TestSetExecutionIdNew");

        //add old TestSetExecutionId columns
        Alter.Table("TestExecutions").InSchema("tmorch").AddColumn("TestSetExecutionId")
            .AsInt64().Nullable();
        // The old-style columns are recreated as nullable Int64, filled by the join below, then
        // tightened to NOT NULL.
        Alter.Table("TestCaseExecutions").InSchema("tmorch").AddColumn("TestSetExecutionId")
            .AsInt64().Nullable();

        // Matches each child's GUID to TSE.Id and copies back the retained old key; an unmatched
        // row keeps NULL, and the NOT NULL alters below then fail.
        Execute.Sql(@"
                 BEGIN 
                    UPDATE [tmorch].[TestExecutions]
                    SET [TestSetExecutionId] = TSE.[TestSetExecutionId]
                    FROM [tmorch].[TestExecutions] as TE 
                         INNER JOIN [tmorch].[TestSetExecutions] as TSE
                             ON  TSE.[Id] = TE.[TestSetExecutionIdNew]
                    WHERE TE.[TestSetExecutionId] IS NULL

                    UPDATE [tmorch].[TestCaseExecutions]
                    SET [TestSetExecutionId] = TSE.[TestSetExecutionId]
                    FROM [tmorch].[TestCaseExecutions] as TCE 
                         INNER JOIN [tmorch].[TestSetExecutions] as TSE
                             ON  TSE.[Id] = TCE.[TestSetExecutionIdNew]
                    WHERE TCE.[TestSetExecutionId] IS NULL
                 END
                ");

        //reapply constraints
        Alter.Column("TestSetExecutionId").OnTable("TestExecutions").InSchema("tmorch")
            .AsInt64().NotNullable();
        Alter.Column("TestSetExecutionId").OnTable("TestCaseExecutions").InSchema("tmorch")
            .AsInt64().NotNullable();

        //remove new guid Id column
        Delete.Column("TestSetExecutionIdNew").FromTable("TestExecutions").InSchema("tmorch");
        Delete.Column("TestSetExecutionIdNew").FromTable("TestCaseExecutions")
            .InSchema("tmorch");
        Delete.Column("Id").FromTable("TestSetExecutions").InSchema("tmorch");

        //recreate old primary keys
        Rename.Column("TestSetExecutionId").OnTable("TestSetExecutions").InSchema("tmorch")
            .To("Id");
        Create.PrimaryKey("PK_TestSetExecutions").OnTable("TestSetExecutions")
            .WithSchema("tmorch").Column("Id");

        //constraint rebuildups
        MigrationHelper.CreateFk(this, schema: "tmorch",
            fkName: "FK_TestCaseExecutions_test_set_execution_id_TestSetExecutions_id",
            fromTable: "TestCaseExecutions",
            fromColumn: "TestSetExecutionId",
            toTable: "TestSetExecutions",
            toColumn: "Id",
            false);
    }
}
