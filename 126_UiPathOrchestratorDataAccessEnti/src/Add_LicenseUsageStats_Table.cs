/*
 * Up creates the RobotLicenseStats table, with an identity Id key and a tenant filter annotation,
 * then adds a unique index over Timestamp, RobotType and TenantId; Down undoes both in reverse
 * order.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class Add_LicenseUsageStats_Table : DbMigration
    {
        public override void Up()
        {
            var table = "dbo.RobotLicenseStats";

            var filterDefs = new Dictionary<string, object>
            {
                { "DynamicFilter_UiRobotLicenseStat_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
            };

            var table_tb = CreateTable(table, f => new
            {
                Id = f.Long(nullable: false, identity: true),
                Timestamp = f.DateTime(nullable: false),
                RobotType = f.Int(nullable: false),
                MachineId = f.Long(nullable: false),
                TenantId = f.Int(nullable: false),
            }, annotations: filterDefs);

            table_tb.PrimaryKey(t => t.Id);

            // The index is unique across all three columns, so a tenant can hold at most one row
            // per robot type per timestamp, whatever its MachineId.
            CreateIndex("dbo.RobotLicenseStats", new[] { "Timestamp", "RobotType", "TenantId" }, unique: true, name: "IX_TS_RobotType_TenantId");
        }

        public override void Down()
        {
            DropIndex("dbo.RobotLicenseStats", "IX_TS_RobotType_TenantId");
            // The same annotation is passed on drop so that the filter annotation recorded at
            // creation is removed along with the table.
            DropTable("dbo.RobotLicenseStats", new Dictionary<string, object>
            {
                { "DynamicFilter_UiRobotLicenseStat_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
            });
        }
    }
}
