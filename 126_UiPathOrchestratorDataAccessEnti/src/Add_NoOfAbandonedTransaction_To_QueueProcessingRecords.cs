/*
 * Adds a non-nullable integer NumberOfAbandonedTransactions column to QueueProcessingRecords and
 * to its Old and Staging tables, and drops all three on rollback.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System.Data.Entity.Migrations;
    
    public partial class Add_NoOfAbandonedTransaction_To_QueueProcessingRecords : DbMigration
    {
        public override void Up()
        {
            // The same column definition is applied to all three tables so that their schemas stay
            // aligned.
            AddColumn("dbo.QueueProcessingRecords", "NumberOfAbandonedTransactions", c => c.Int(nullable: false));
            AddColumn("dbo.QueueProcessingRecordsOld", "NumberOfAbandonedTransactions", c => c.Int(nullable: false));
            AddColumn("dbo.QueueProcessingRecordsStaging", "NumberOfAbandonedTransactions", c => c.Int(nullable: false));
        }
        
        public override void Down()
        {
            // Down drops the columns in the reverse of Up's order, starting with Staging.
            DropColumn("dbo.QueueProcessingRecordsStaging", "NumberOfAbandonedTransactions");
            DropColumn("dbo.QueueProcessingRecordsOld", "NumberOfAbandonedTransactions");
            DropColumn("dbo.QueueProcessingRecords", "NumberOfAbandonedTransactions");
        }
    }
}
