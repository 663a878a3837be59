/*
 * Adds an index on dbo.Jobs.State.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Optimize_Jobs_Dashboard_Count : DbMigration
    {
        public override void Up()
        {
            this.CreateIndex("dbo.Jobs", "State");
        }
        
        public override void Down()
        {
            // Up's index takes EF's default name IX_State, so Down must drop it by that exact
            // name.
            this.DropIndex("dbo.Jobs", "IX_State");
        }
    }
}
