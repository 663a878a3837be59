/*
 * Creates dbo.spCleanupDeletedReport, taking one bigint Id, with its body read from an embedded
 * SQL resource; Down drops it.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using Clauses;
    using System.Data.Entity.Migrations;

    public partial class Optimize_Reports_Content : DbMigration
    {
        public override void Up()
        {
            // CreateStoredProcedure writes the CREATE header from this parameter list, so the
            // resource supplies only the body.
            this.CreateStoredProcedure(
                "dbo.spCleanupDeletedReport",
                p => new
                {
                    Id = p.Long(),
                },
                TSql.GetSqlFromResouce("OptimizeReportsContent", "Create_Procedure_spCleanupDeletedReport.sql"));
        }

        public override void Down()
        {
            this.DropStoredProcedure("dbo.spCleanupDeletedReport");
        }
    }
}
