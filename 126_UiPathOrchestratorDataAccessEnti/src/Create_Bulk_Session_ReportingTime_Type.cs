/*
 * Creates a SQL Server table type of RobotKey, State and ReportingTime rows, keyed by RobotKey so
 * each key appears at most once per value. Down drops it.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Create_Bulk_Session_ReportingTime_Type : DbMigration
    {
        public override void Up()
        {
            Sql(@"CREATE TYPE [dbo].[BulkSessionReportingTime] AS TABLE (RobotKey NVARCHAR(450) NOT NULL PRIMARY KEY, State INT NOT NULL, ReportingTime DATETIME NOT NULL)");
        }
        
        public override void Down()
        {
            Sql(@"DROP TYPE [dbo].[BulkSessionReportingTime]");
        }
    }
}
