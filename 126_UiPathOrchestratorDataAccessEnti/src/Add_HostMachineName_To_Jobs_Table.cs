/*
 * Adds a HostMachineName text column to dbo.Jobs with no nullability constraint given; Down drops
 * it, discarding stored host names.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public partial class Add_HostMachineName_To_Jobs_Table : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.Jobs", "HostMachineName", c => c.String());
        }
        
        public override void Down()
        {
            DropColumn("dbo.Jobs", "HostMachineName");
        }
    }
}
