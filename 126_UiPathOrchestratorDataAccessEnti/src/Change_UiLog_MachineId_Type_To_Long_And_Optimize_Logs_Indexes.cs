/*
 * Widens Logs.MachineId from int to long and rebuilds the machine, robot and job log indexes so
 * each leads with its lookup key, sorts TimeStamp descending and carries Level as an included
 * column. Down reverses both the type and the index layouts.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
	using System.Data.Entity.Migrations;
	
	public sealed partial class Change_UiLog_MachineId_Type_To_Long_And_Optimize_Logs_Indexes : DbMigration
	{
		public override void Up()
		{
            // The index is dropped before AlterColumn because SQL Server refuses to change the
            // type of a column that an index depends on.
            DropIndex("dbo.Logs", "IX_Machine");
            AlterColumn("dbo.Logs", "MachineId", c => c.Long());
            // Raw SQL is used because CreateIndex cannot express descending order or INCLUDE
            // columns.
            Sql(@"CREATE NONCLUSTERED INDEX [IX_Machine] ON [dbo].[Logs]
                ([MachineId],
                [TimeStamp] DESC)           
                INCLUDE ([Level])");

            DropIndex("dbo.Logs", "IX_Robot");
            Sql(@"CREATE NONCLUSTERED INDEX [IX_Robot] ON [dbo].[Logs]
                ([TenantId],
                [RobotName],
                [TimeStamp] DESC)           
                INCLUDE ([Level])");

            DropIndex("dbo.Logs", "IX_Job");
            Sql(@"CREATE NONCLUSTERED INDEX [IX_Job] ON [dbo].[Logs]
                ([JobKey],
                [TimeStamp] DESC)           
                INCLUDE ([Level])");
        }
        
        public override void Down()
        {
            DropIndex("dbo.Logs", "IX_Machine");
            // Restores int and the older layouts that lead with TimeStamp and key on
            // OrganizationUnitId; narrowing fails if any stored MachineId exceeds int range.
            AlterColumn("dbo.Logs", "MachineId", c => c.Int());
            Sql(@"CREATE NONCLUSTERED INDEX [IX_Machine] ON [dbo].[Logs]
                ([TimeStamp] DESC,
                [OrganizationUnitId] ASC,
                [MachineId] ASC,	            
                [Level] ASC)");

            DropIndex("dbo.Logs", "IX_Robot");
            Sql(@"CREATE NONCLUSTERED INDEX [IX_Robot] ON [dbo].[Logs]
                ([TimeStamp] DESC,
                [OrganizationUnitId] ASC,
                [RobotName] ASC,	            
                [Level] ASC)");

            DropIndex("dbo.Logs", "IX_Job");
            Sql(@"CREATE NONCLUSTERED INDEX [IX_Job] ON [dbo].[Logs]
                ([TimeStamp] DESC,
                [OrganizationUnitId] ASC,
                [JobKey] ASC,	            
                [Level] ASC)");
        }
    }
}
