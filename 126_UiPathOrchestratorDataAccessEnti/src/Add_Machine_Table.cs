/*
 * Creates a Machines table and moves each robot's machine name out of Robots into it, linking
 * robots to machines through a new MachineId foreign key. Up builds the table, adds the link
 * column, fills Machines from existing robots, points robots at their machine rows and only then
 * drops MachineName. Down reverses this, copying names back before removing the link and the
 * table.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class Add_Machine_Table : DbMigration
    {
        public override void Up()
        {
            // Both DynamicFilter annotations are recorded on the table here and removed again by
            // the matching DropTable in Down.
            CreateTable(
                "dbo.Machines",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(nullable: false),
                        Name = c.String(nullable: false, maxLength: 255),
                        LicenseKey = c.String(nullable: false, maxLength: 50),
                        NonProductionSlots = c.Int(nullable: false),
                        UnattendedSlots = c.Int(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                        DeleterUserId = c.Long(),
                        DeletionTime = c.DateTime(),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiMachine_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiMachine_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id);
            
            // The column is nullable so the existing Robots rows can take it before any machine
            // exists for them.
            AddColumn("dbo.Robots", "MachineId", c => c.Long());
            CreateIndex("dbo.Robots", "MachineId");
            AddForeignKey("dbo.Robots", "MachineId", "dbo.Machines", "Id");
            // Each distinct MachineName, LicenseKey and TenantId among non-deleted robots gives
            // one machine, with zero slots, not deleted, created at the current UTC time. For
            // example, three live robots sharing one name, key and tenant yield a single row.
            Sql(
                @"INSERT INTO dbo.Machines (TenantId, LicenseKey, Name, NonProductionSlots, UnattendedSlots, IsDeleted, CreationTime)
                SELECT TenantId, LicenseKey, MachineName, 0, 0, 0, GETUTCDATE()
                FROM dbo.Robots WHERE IsDeleted = 0
                GROUP BY MachineName, LicenseKey, TenantId");

            // Each robot takes the Id of a machine whose LicenseKey equals its own; this needs
            // both the new column and the inserted machines.
            Sql(
                @"UPDATE dbo.Robots
                SET Robots.MachineId = Machines.Id
                FROM dbo.Robots
                JOIN dbo.Machines ON Robots.LicenseKey = Machines.LicenseKey");
            // Dropped only now, since the insert above reads it.
            DropColumn("dbo.Robots", "MachineName");
            // Built after the data load. DeletionTime is in the key, so rows that differ only in
            // DeletionTime do not clash.
            CreateIndex("dbo.Machines", new[] { "Name", "TenantId", "LicenseKey", "DeletionTime" }, unique: true, name: "IX_Name_LicenseKey_TenantId");
        }
        
        public override void Down()
        {
            DropIndex("dbo.Machines", "IX_Name_LicenseKey_TenantId");
            AddColumn("dbo.Robots", "MachineName", c => c.String(maxLength: 255));
            // Must run while MachineId still exists, as the join uses it; robots without a
            // matching machine keep a null name.
            Sql(
                @"UPDATE dbo.Robots
                SET MachineName = Machines.Name
                FROM dbo.Robots
                JOIN dbo.Machines ON MachineId = Machines.Id");
            // The key goes before the column and the table it refers to.
            DropForeignKey("dbo.Robots", "MachineId", "dbo.Machines");
            DropIndex("dbo.Robots", new[] { "MachineId" });
            DropColumn("dbo.Robots", "MachineId");
            DropTable("dbo.Machines",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiMachine_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiMachine_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
