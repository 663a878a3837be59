/*
 * Adds a nullable RiskSlaDate to QueueItems with a computed HasRiskSlaDate flag, and rebuilds the
 * BulkAddQueueItemsTable table type with RiskSlaDate as a final column. Down recreates the type
 * without that column, then drops both columns. SQL Server cannot alter a table type in place, so
 * each direction drops the type and creates it anew; the drop fails while any object still
 * references the type.
 */
using System.Data.Entity.Migrations;
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_RiskSLA_to_QueueItem : DbMigration
    {
        public override void Up()
        {
            // Existing rows get a null RiskSlaDate.
            AddColumn("dbo.QueueItems", "RiskSlaDate", c => c.DateTime());
            // Non-persisted computed column: 1 when RiskSlaDate has a value, else 0. It must
            // follow the line above because it reads RiskSlaDate.
            Sql("ALTER TABLE [dbo].[QueueItems] ADD [HasRiskSlaDate] AS CAST(CASE WHEN [RiskSlaDate] IS NULL THEN 0 ELSE 1 END AS bit)");

            // Replace bulk add /import type with new types
            Sql("DROP TYPE [dbo].[BulkAddQueueItemsTable]");
            // This column list matches the one in Down apart from the trailing RiskSlaDate, so the
            // two must be kept in step.
            Sql(@"CREATE TYPE [dbo].[BulkAddQueueItemsTable] AS TABLE(
                [Priority][int] NOT NULL,
                [QueueDefinitionId][bigint] NOT NULL,
                [Key][uniqueidentifier] NOT NULL,
                [Status][int] NOT NULL,
                [RetryNumber][int] NOT NULL,
                [SpecificData][nvarchar](max) NULL,
                [TenantId][int] NOT NULL,
                [CreationTime][datetime] NOT NULL,
                [CreatorUserId][bigint] NULL,
                [DeferDate][datetime] NULL,
                [DueDate][datetime] NULL,
                [OrganizationUnitId][bigint] NOT NULL DEFAULT((0)),
                [HasDueDate][bit] NOT NULL DEFAULT((0)),
                [Reference][nvarchar](128) NULL,
                [CreatorJobId][bigint] NULL,
                [ReviewStatus][int] NOT NULL,
                [SecondsInPreviousAttempts][int] NOT NULL,
                [RiskSlaDate][datetime] NULL)");
        }

        public override void Down()
        {
            // Restores the type's previous shape, identical to the one in Up minus RiskSlaDate.
            Sql("DROP TYPE [dbo].[BulkAddQueueItemsTable]");
            Sql(@"CREATE TYPE [dbo].[BulkAddQueueItemsTable] AS TABLE(
                [Priority][int] NOT NULL,
                [QueueDefinitionId][bigint] NOT NULL,
                [Key][uniqueidentifier] NOT NULL,
                [Status][int] NOT NULL,
                [RetryNumber][int] NOT NULL,
                [SpecificData][nvarchar](max) NULL,
                [TenantId][int] NOT NULL,
                [CreationTime][datetime] NOT NULL,
                [CreatorUserId][bigint] NULL,
                [DeferDate][datetime] NULL,
                [DueDate][datetime] NULL,
                [OrganizationUnitId][bigint] NOT NULL DEFAULT((0)),
                [HasDueDate][bit] NOT NULL DEFAULT((0)),
                [Reference][nvarchar](128) NULL,
                [CreatorJobId][bigint] NULL,
                [ReviewStatus][int] NOT NULL,
                [SecondsInPreviousAttempts][int] NOT NULL)");

            // HasRiskSlaDate is dropped before RiskSlaDate because its expression depends on that
            // column.
            DropColumn("dbo.QueueItems", "HasRiskSlaDate");
            DropColumn("dbo.QueueItems", "RiskSlaDate");
        }
    }
}
