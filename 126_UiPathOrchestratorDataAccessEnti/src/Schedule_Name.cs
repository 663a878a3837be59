/*
 * Adds a required Name to process schedules with a unique index. The column is added as nullable,
 * filled for existing rows by an embedded SQL script, and only then made non-null.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses;
    
    public partial class Schedule_Name : DbMigration
    {
        public override void Up()
        {
            // Nullable at first, so existing rows are accepted before the script gives them
            // values.
            AddColumn("dbo.ProcessSchedules", "Name", c => c.String(nullable: true, maxLength: 255));
            Sql(TSql.GetSqlFromResouce("Schedule_Name", "UpdateExistingSchedules.sql"));
            // Made non-null only after the fill; any row the script leaves null makes this step
            // fail.
            AlterColumn("dbo.ProcessSchedules", "Name", c => c.String(nullable: false, maxLength: 255));
            // Unique across Name, TenantId, OrganizationUnitId and DeletionTime together, so
            // existing rows that match on all four columns make the index build fail.
            CreateIndex("dbo.ProcessSchedules", new[] { "Name", "TenantId", "OrganizationUnitId", "DeletionTime" }, unique: true, name: "IX_Name_Tenant_OU_DeletionTime");
        }
        
        public override void Down()
        {
            DropIndex("dbo.ProcessSchedules", "IX_Name_Tenant_OU_DeletionTime");
            DropColumn("dbo.ProcessSchedules", "Name");
        }
    }
}
