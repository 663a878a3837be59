/*
 * Removes the dbo.spDeleteArchievedItems stored procedure on upgrade and rebuilds it on rollback.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Delete_RemoveArchivedStoredProcedure : DbMigration
    {
        public override void Up()
        {
            this.DropStoredProcedure("dbo.spDeleteArchievedItems");
        }
        
        public override void Down()
        {
            // Rollback re-creates it with a datetime and a bigint parameter; its body deletes a
            // queue's items that ended processing at or before MaxDate, excluding the listed
            // Status and ReviewStatus values.
            this.CreateStoredProcedure(
                "dbo.spDeleteArchievedItems",
                p => new
                    {
                        MaxDate = p.DateTime(),
                        QueueDefinitionId = p.Long()
                    },
                @"BEGIN
	                    DELETE FROM QueueItems 
	                    WHERE QueueDefinitionId = @QueueDefinitionId AND EndProcessing <= @MaxDate AND Status <> 0 AND Status <> 1 AND ReviewStatus <> 1;
                    END");
        }
    }
}
