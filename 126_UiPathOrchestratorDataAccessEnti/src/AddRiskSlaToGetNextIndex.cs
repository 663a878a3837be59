using Abp.Zero.EntityFramework;
using System.Data.Entity.Migrations;
using UiPath.Orchestrator.DataAccess.Common;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class AddRiskSlaToGetNextIndex : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddRiskSlaToGetNextIndex));

        public override void Up()
        {
            Sql(@"CREATE NONCLUSTERED INDEX [IX_QueueItems_GetNextItem] ON [dbo].[QueueItems]
                    (
                        [QueueDefinitionId] ASC,
                        [Status] ASC,
                        [HasDueDate] DESC,
                        [Priority] ASC,
                        [DueDate] ASC,
                        [Id] ASC
                    )
                    INCLUDE (
                        [DeferDate],
                        [RobotId],
                        [StartProcessing],
                        [RiskSlaDate])
                    WITH (DROP_EXISTING = ON)");

            Sql(@"CREATE NONCLUSTERED INDEX IX_ReleaseId_INCLUDES
                ON[dbo].[Jobs]
                (
                    [ReleaseId],
                    [State]
                )
                INCLUDE
                (
                    [CreationTime], 
                    [StartTime], 
                    [EndTime]
                )
                WITH (DROP_EXISTING = ON)");

            foreach (var queueProcessingRecordTableName in new[] {"QueueProcessingRecords", "QueueProcessingRecordsOld", "QueueProcessingRecordsStaging"})
            {
                Sql(@$"CREATE NONCLUSTERED INDEX [IX_{queueProcessingRecordTableName}_QueueDefinitionId] ON [dbo].[{queueProcessingRecordTableName}]
                    (
	                    [QueueDefinitionId] ASC
                    )
                    INCLUDE ([ReportType])");
            }
        }

        public override void Down()
        {
            foreach (var queueProcessingRecordTableName in new[] {"QueueProcessingRecordsStaging", "QueueProcessingRecordsOld", "QueueProcessingRecords"})
            {
                Sql(@$"DROP INDEX [IX_{queueProcessingRecordTableName}_QueueDefinitionId] ON [dbo].[{queueProcessingRecordTableName}]");
            }

            Sql(@"CREATE NONCLUSTERED INDEX IX_ReleaseId_INCLUDES
                ON[dbo].[Jobs]
                (
                    [ReleaseId]
                )
                INCLUDE
                (
                    [CreationTime], 
                    [StartTime], 
                    [EndTime], 
                    [State]
                )
                WITH (DROP_EXISTING = ON)");

            Sql(@"CREATE NONCLUSTERED INDEX [IX_QueueItems_GetNextItem] ON [dbo].[QueueItems]
                    (
                        [QueueDefinitionId] ASC,
                        [Status] ASC,
                        [HasDueDate] DESC,
                        [Priority] ASC,
                        [DueDate] ASC,
                        [Id] ASC,
                        [DeferDate] ASC
                    )
                    INCLUDE ([RobotId],
                        [StartProcessing])
                    WITH (DROP_EXISTING = ON)");
        }
        
        string IMigrationMetadata.Id
        {
            get { return "201909161203404_AddRiskSlaToGetNextIndex"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
