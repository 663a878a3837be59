/*
 * Entity Framework migration that adds a non-nullable integer column,
 * NumberOfInProgressTransactions, to QueueProcessingRecords on upgrade and drops it, along with
 * its data, on downgrade.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Add_QueueProcessingRecords_InProgress : DbMigration
    {
        public override void Up()
        {
            AddColumn("dbo.QueueProcessingRecords", "NumberOfInProgressTransactions", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            DropColumn("dbo.QueueProcessingRecords", "NumberOfInProgressTransactions");
        }
    }
}
