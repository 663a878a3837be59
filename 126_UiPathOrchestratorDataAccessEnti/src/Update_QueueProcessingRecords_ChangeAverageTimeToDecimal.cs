/*
 * Entity Framework migration that switches the three processing-time totals of
 * QueueProcessingRecords between int and decimal(18,2).
 */
using System;
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Update_QueueProcessingRecords_ChangeAverageTimeToDecimal : DbMigration
    {
        public override void Up()
        {
            // decimal(18,2) keeps two fractional digits and up to 16 integer digits, so a total
            // such as 1234.56 is stored exactly.
            AlterColumn("dbo.QueueProcessingRecords", "ApplicationExceptionsProcessingTime", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("dbo.QueueProcessingRecords", "BusinessExceptionsProcessingTime", c => c.Decimal(nullable: false, precision: 18, scale: 2));
            AlterColumn("dbo.QueueProcessingRecords", "SuccessfulTransactionsProcessingTime", c => c.Decimal(nullable: false, precision: 18, scale: 2));
        }
        
        public override void Down()
        {
            // On conversion back to int, SQL Server drops the fractional part, so 12.75 becomes
            // 12. The columns are altered in the reverse of Up's order.
            AlterColumn("dbo.QueueProcessingRecords", "SuccessfulTransactionsProcessingTime", c => c.Int(nullable: false));
            AlterColumn("dbo.QueueProcessingRecords", "BusinessExceptionsProcessingTime", c => c.Int(nullable: false));
            AlterColumn("dbo.QueueProcessingRecords", "ApplicationExceptionsProcessingTime", c => c.Int(nullable: false));
        }
    }
}
