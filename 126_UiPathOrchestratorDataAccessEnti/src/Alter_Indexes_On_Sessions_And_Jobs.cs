/*
 * Replaces single-column indexes on Jobs.RobotId and Sessions.MachineId with composite ones, and
 * limits Sessions.HostMachineName to 255 characters so it can be an index key. Down restores the
 * unbounded column and the single-column indexes.
 */
using System.Data.Entity.Migrations;
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public sealed partial class Alter_Indexes_On_Sessions_And_Jobs : DbMigration
    {
        public override void Up()
        {
            // These drops use EF's default names IX_RobotId and IX_MachineId, which the new
            // indexes reuse, so the drops must come before the creates.
            DropIndex("dbo.Jobs", new[] { "RobotId" });
            DropIndex("dbo.Sessions", new[] { "MachineId" });

            // This must run before the index creation below, because an nvarchar(max) column
            // cannot be an index key. Existing values longer than 255 make it fail.
            AlterColumn("dbo.Sessions", "HostMachineName", c => c.String(maxLength: 255));

            CreateIndex("dbo.Jobs", new[] { "RobotId", "State" }, name: "IX_RobotId");
            CreateIndex("dbo.Sessions", new[] { "HostMachineName", "MachineId" }, name: "IX_HostMachineName");
            Sql("CREATE NONCLUSTERED INDEX [IX_MachineId] ON [dbo].[Sessions] ([MachineId] ASC, [HostMachineName] ASC) INCLUDE ([RobotId])");
        }

        public override void Down()
        {
            DropIndex("dbo.Sessions", "IX_HostMachineName");
            DropIndex("dbo.Sessions", "IX_MachineId");
            DropIndex("dbo.Jobs", "IX_RobotId");

            // The index drops come first for the same reason: the column cannot become unbounded
            // while it is indexed.
            AlterColumn("dbo.Sessions", "HostMachineName", c => c.String());
            CreateIndex("dbo.Sessions", "MachineId");
            CreateIndex("dbo.Jobs", "RobotId");
        }
    }
}
