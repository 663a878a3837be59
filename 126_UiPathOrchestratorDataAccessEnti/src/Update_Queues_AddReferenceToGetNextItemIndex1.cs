/*
 * Migration that adds a raw SQL nonclustered index on QueueItems, keyed by queue, reference and
 * status. Down drops that index by name.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Update_Queues_AddReferenceToGetNextItemIndex1 : DbMigration
    {
        public override void Up()
        {
            // HasDueDate DESC lists items that have a due date first. RobotId and StartProcessing
            // are included columns, not key columns.
            Sql(@"
CREATE NONCLUSTERED INDEX [IX_QueueItems_GetNextItemByReference] ON [dbo].[QueueItems]
(
	[QueueDefinitionId] ASC,
	[Reference] ASC,
	[Status] ASC,
	[HasDueDate] DESC,
	[Priority] ASC,
	[DueDate] ASC,
	[DeferDate] ASC,
	[Id] ASC
)
INCLUDE ([RobotId], [StartProcessing]) ON [PRIMARY]");
        }
        
        public override void Down()
        {
            Sql("DROP INDEX IX_QueueItems_GetNextItemByReference on dbo.QueueItems");
        }
    }
}
