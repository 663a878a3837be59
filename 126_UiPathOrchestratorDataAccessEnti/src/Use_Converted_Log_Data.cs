/*
 * Runs one embedded SQL script on upgrade; rollback runs a different script from the same resource
 * folder rather than reversing Up.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    using Clauses;

    public partial class Use_Converted_Log_Data : DbMigration
    {
        public override void Up()
        {
            Sql(TSql.GetSqlFromResouce("Use_Converted_Log_Data", "Update_LogStoreStatus.sql"));
        }

        public override void Down()
        {
            Sql(TSql.GetSqlFromResouce("Use_Converted_Log_Data", "Can_not_rollback.sql"));
        }
    }
}
