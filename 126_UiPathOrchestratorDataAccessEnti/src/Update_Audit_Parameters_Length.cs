/*
 * Removes the 1024-character limit on the AuditLogs Parameters column and restores it on rollback.
 */
using System.Data.Entity.Migrations;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    
    public sealed partial class Update_Audit_Parameters_Length : DbMigration
    {
        public override void Up()
        {
            AlterColumn("dbo.AuditLogs", "Parameters", c => c.String());
        }
        
        /// <summary>
        /// Narrowing the column back to 1024 characters can fail while any row holds a longer
        /// value.
        /// </summary>
        public override void Down()
        {
            AlterColumn("dbo.AuditLogs", "Parameters", c => c.String(maxLength: 1024));
        }
    }
}
