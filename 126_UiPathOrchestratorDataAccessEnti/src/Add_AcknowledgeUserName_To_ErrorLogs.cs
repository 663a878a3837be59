/*
 * Entity Framework migration that adds a nullable AcknowledgeUserName column of at most 32
 * characters to stats.ErrorLogs, and removes it on rollback.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class Add_AcknowledgeUserName_To_ErrorLogs : DbMigration
    {
        public override void Up()
        {
            AddColumn("stats.ErrorLogs", "AcknowledgeUserName", c => c.String(maxLength: 32));
        }
        
        public override void Down()
        {
            // Dropping the column discards any names already stored in it.
            DropColumn("stats.ErrorLogs", "AcknowledgeUserName");
        }
    }
}
