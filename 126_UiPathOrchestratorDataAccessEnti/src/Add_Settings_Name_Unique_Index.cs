/*
 * Makes Settings names unique per tenant and user. Up first deletes duplicate rows, keeping the
 * newest by CreationTime, then creates a unique index; Down drops only the index.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Resources;

    public sealed partial class Add_Settings_Name_Unique_Index : DbMigration
    {
        public override void Up()
        {
            // This must run before CreateIndex, because building a unique index fails while
            // duplicate keys remain.
            this.Sql(RemoveDuplicatesSql);
            CreateIndex("dbo.Settings", new[] { "TenantId", "UserId", "Name" }, unique: true, name: "IX_UniqueSettingName");
        }

        public override void Down()
        {
            DropIndex("dbo.Settings", "IX_UniqueSettingName");
        }
        /// <summary>
        /// Rows are numbered within each TenantId, UserId and Name group from newest to oldest, and
        /// deleting through the CTE removes every row except number 1.
        /// </summary>
        const string RemoveDuplicatesSql = @"WITH cte
        AS(SELECT ROW_NUMBER() OVER (PARTITION BY [TenantId], [UserId], [Name]
            ORDER BY [CreationTime] DESC) RowNumber
            FROM   [Settings])
        DELETE FROM cte
            WHERE  [RowNumber] > 1;";
    }
}
