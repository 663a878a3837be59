/*
 * Adds queue-based activation settings to process schedules, including an optional link to a queue
 * definition. Down removes them again.
 */
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Builders;
using EntityFramework.DynamicFilters;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    using static UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.Clauses.TSql;
    
    public partial class ProcessSchedules_QueueActivation : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.ProcessSchedules", "QueueDefinitionId", c => c.Long(nullable: true));
            // The three counters are non-nullable with a default of 1, so existing schedule rows
            // receive 1 when the column is added.
            AddColumn("dbo.ProcessSchedules", "ItemsActivationThreshold", c => c.Long(nullable: false, defaultValue: 1));
            AddColumn("dbo.ProcessSchedules", "ItemsPerJobActivationTarget", c => c.Long(nullable: false, defaultValue: 1));
            AddColumn("dbo.ProcessSchedules", "MaxJobsForActivation", c => c.Int(nullable: false, defaultValue: 1));
            // With cascadeDelete, deleting a queue definition also deletes the schedules that
            // reference it.
            AddForeignKey("dbo.ProcessSchedules", "QueueDefinitionId", "dbo.QueueDefinitions", "Id", cascadeDelete: true);
            // Creates a filtered unique index through raw SQL. For example, two undeleted
            // schedules both pointing at queue 5 are rejected. The same pair is allowed if one has
            // IsDeleted = 1, or if either has a null QueueDefinitionId.
            Sql(Indexes.CreateIndex("dbo.ProcessSchedules", new[] { "QueueDefinitionId" }, "QueueDefinitionId IS NOT NULL AND IsDeleted = 0", isUnique: true));
        }
        
        /// <summary>
        /// Drops the index first, then the foreign key, then the columns in reverse order of their
        /// addition.
        /// </summary>
        public override void Down()
        {
            DropIndex("dbo.ProcessSchedules", "IX_QueueDefinitionId");
            DropForeignKey("dbo.ProcessSchedules", "QueueDefinitionId", "dbo.QueueDefinitions");
            DropColumn("dbo.ProcessSchedules", "MaxJobsForActivation");
            DropColumn("dbo.ProcessSchedules", "ItemsPerJobActivationTarget");
            DropColumn("dbo.ProcessSchedules", "ItemsActivationThreshold");
            DropColumn("dbo.ProcessSchedules", "QueueDefinitionId");
        }
    }
}
