/*
 * Adds a nullable AcceptedDomains string column of at most 1024 characters to dbo.Tenants, so
 * existing tenant rows get null; Down drops it again.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Add_AcceptedDomains_To_Tenants_Table : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Tenants", "AcceptedDomains", c => c.String(maxLength: 1024));
        }
        
        public override void Down()
        {
            DropColumn("dbo.Tenants", "AcceptedDomains");
        }
    }
}
