/*
 * Adds a persisted computed IsCompleted bit to Tasks and two sort indexes that use it. Down drops
 * the indexes before the column.
 */
using System.Data.Entity.Migrations;
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_IsCompleted_To_Tasks : DbMigration
    {
        public override void Up()
        {
            // Status 2 yields 1; every other status, including null, falls to ELSE and yields 0.
            // PERSISTED stores the value on each row instead of computing it at read time.
            Sql(@"ALTER TABLE dbo.[Tasks]
                ADD [IsCompleted] AS
                    CAST(CASE [Status]
                        WHEN 2 THEN 1
                        ELSE 0
                    END AS BIT)
                PERSISTED");

            // The admin index sorts Status ascending; the user index below differs only in sorting
            // Status descending and including AssignedToUserId.
            Sql(@"CREATE NONCLUSTERED INDEX [IX_Tasks_Sort_Admin] ON [dbo].[Tasks]
                (
                    [TenantId] ASC,
                    [OrganizationUnitId] ASC,
                    [IsDeleted] DESC,
                    [IsCompleted] ASC,
                    [Status] ASC,
                    [Priority] DESC,
                    [CreationTime] ASC
                )");

            Sql(@"CREATE NONCLUSTERED INDEX [IX_Tasks_Sort_User] ON [dbo].[Tasks]
                (
                    [TenantId] ASC,
                    [OrganizationUnitId] ASC,
                    [IsDeleted] DESC,
                    [IsCompleted] ASC,
                    [Status] DESC,
                    [Priority] DESC,
                    [CreationTime] ASC
                )
                INCLUDE ([AssignedToUserId])");
        }

        public override void Down()
        {
            // Both indexes go first, since the computed column cannot be dropped while they
            // reference it.
            DropIndex("dbo.Tasks", "IX_Tasks_Sort_Admin");
            DropIndex("dbo.Tasks", "IX_Tasks_Sort_User");
            DropColumn("dbo.Tasks", "IsCompleted");
        }
    }
}
