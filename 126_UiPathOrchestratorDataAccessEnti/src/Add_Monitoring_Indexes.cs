/*
 * Reshapes the indexes on dbo.Jobs and dbo.QueueItems: Up creates three jobs indexes, replacing
 * IX_State and IX_ReleaseId, then three queue item indexes, all as raw SQL that carries the
 * INCLUDE lists. Down rebuilds the two old indexes and drops the six new ones. The two helpers
 * split the work by table, jobs first.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Add_Monitoring_Indexes : DbMigration
    {
        public override void Up()
        {
            AddIndexesForJobsQueries();

            AddIndexesForQueuesQueries();
        }
        
        public override void Down()
        {
            // Restores the two jobs indexes that Up replaced, then drops the six indexes that Up
            // creates, jobs first and then queue items.
            CreateIndex("[dbo].[Jobs]", "State", name: "IX_State");
            CreateIndex("[dbo].[Jobs]", "ReleaseId", name: "IX_ReleaseId");
            DropIndex("[dbo].[Jobs]", "IX_State_TenantId_OrgUnitId_EndTime");
            DropIndex("[dbo].[Jobs]", "IX_ReleaseId_INCLUDES");
            DropIndex("[dbo].[Jobs]", "IX_EndTime_StartTime");

            DropIndex("[dbo].[QueueItems]", "IX_Status_TenantId_DeferDate_DueDate_HasDueDate");
            DropIndex("[dbo].[QueueItems]", "IX_QueueDefinitionId_EndProcessing_DueDate");
            DropIndex("[dbo].[QueueItems]", "IX_TenantId_INCLUDES");
        }

        private void AddIndexesForJobsQueries()
        {

            // The new index leads with State, so it can serve State lookups before IX_State is
            // dropped; ReleaseId is included so those queries need not read the table row.
            Sql(@"CREATE NONCLUSTERED INDEX IX_State_TenantId_OrgUnitId_EndTime
                ON [dbo].[Jobs] 
                (
                    [State], 
                    [TenantId], 
                    [OrganizationUnitId], 
                    [EndTime]
                )
                INCLUDE 
                (
                    [ReleaseId]
                );");
            
            // Get rid of the old index.
            DropIndex("[dbo].[Jobs]", "IX_State");

            // Leads with ReleaseId, covering what IX_ReleaseId did, and carries the times and
            // State so per-release job queries read only this index.
            Sql(@"CREATE NONCLUSTERED INDEX IX_ReleaseId_INCLUDES
                ON [dbo].[Jobs] 
                (
                    [ReleaseId]
                )
                INCLUDE 
                (
                    [CreationTime], 
                    [StartTime], 
                    [EndTime], 
                    [State]
                );");

            // Get rid of the old index.
            DropIndex("[dbo].[Jobs]", "IX_ReleaseId");

            // This index replaces nothing, so Down simply drops it.
            Sql(@"CREATE NONCLUSTERED INDEX IX_EndTime_StartTime
                ON [dbo].[Jobs] 
                (
                    [EndTime],
                    [StartTime]
                )
                INCLUDE 
                (
                    [ReleaseId]
                );");
        }
        
        private void AddIndexesForQueuesQueries()
        {
            // Keys follow Status, TenantId, then the date columns, so queries filtering on them
            // can return Priority and QueueDefinitionId without a row lookup.
            Sql(@"CREATE NONCLUSTERED INDEX IX_Status_TenantId_DeferDate_DueDate_HasDueDate
                ON [dbo].[QueueItems] 
                (
                    [Status],
                    [TenantId],
                    [DeferDate],
                    [DueDate],
                    [HasDueDate]
                )
                INCLUDE 
                (
                    [Priority],
                    [QueueDefinitionId]
                );");

            Sql(@"CREATE NONCLUSTERED INDEX IX_QueueDefinitionId_EndProcessing_DueDate
                ON [dbo].[QueueItems] 
                (
                    [QueueDefinitionId],
                    [EndProcessing],
                    [DueDate]
                );");

            // TenantId alone is the key; the five included columns let per-tenant queries over
            // them be answered from the index alone.
            Sql(@"CREATE NONCLUSTERED INDEX IX_TenantId_INCLUDES
                ON [dbo].[QueueItems] 
                (
                    [TenantId]
                )
                INCLUDE 
                (
                    [QueueDefinitionId], 
                    [Status], 
                    [CreationTime], 
                    [EndProcessing], 
                    [ProcessingExceptionType]
                );");
        }
    }
}
