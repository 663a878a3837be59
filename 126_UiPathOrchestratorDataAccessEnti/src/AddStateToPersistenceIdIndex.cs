/*
 * Rebuilds the filtered unique index on Jobs.PersistenceId so it also carries State, and Down
 * rebuilds it without State.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class AddStateToPersistenceIdIndex : DbMigration
    {
        public override void Up()
        {
            // DROP_EXISTING replaces the current index in one statement and fails if it is absent;
            // INCLUDE keeps State in the index rows.
            Sql(@"
                    CREATE UNIQUE NONCLUSTERED INDEX [IX_Jobs_PersistenceId] ON [dbo].[Jobs]
                    (
	                    [PersistenceId] ASC
                    )
                    INCLUDE ([State])
                    WHERE ([PersistenceId] IS NOT NULL)
                    WITH (DROP_EXISTING = ON)");
        }
        
        public override void Down()
        {
            // Same rebuild, minus the included column.
            Sql(@"
                    CREATE UNIQUE NONCLUSTERED INDEX [IX_Jobs_PersistenceId] ON [dbo].[Jobs]
                    (
	                    [PersistenceId] ASC
                    )
                    WHERE ([PersistenceId] IS NOT NULL)
                    WITH (DROP_EXISTING = ON)");
        }
    }
}
