/*
 * Creates the SQL Server table type BulkAddQueueItemsTable, whose columns describe queue item
 * rows, and drops it on rollback.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    /// <inheritdoc />
    public partial class Bulk_Add_Queue_Items_Table_Type : DbMigration
    {
        /// <inheritdoc />
        public override void Up()
        {
            // A user-defined table type can be passed as a table-valued parameter. Its column
            // names, types and order must match what callers supply. OrganizationUnitId and
            // HasDueDate default to 0 when a row omits them.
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
        }

        /// <inheritdoc />
        public override void Down()
        {
            // SQL Server refuses to drop a type while any object still references it.
            Sql("DROP TYPE [dbo].[BulkAddQueueItemsTable]");
        }
    }
}
