/*
 * Creates the stats.ErrorLogs table with tenant and organization-unit filter annotations and four
 * indexes, and Down undoes it in reverse: indexes first, then the table. Up must create the table
 * before any index, since each index targets its columns.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class Add_ErrorLogs_Table : DbMigration
    {
        public override void Up()
        {
            // Id is a bigint identity primary key; only QueueDefinitionId, ProcessName, WindowUri,
            // ClickUri, ElementId, Error and JobId accept null. The annotations register tenant
            // and organization-unit dynamic filters for the table.
            CreateTable(
                "stats.ErrorLogs",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Long(nullable: false),
                        OrganizationUnitId = c.Int(nullable: false),
                        TimeStamp = c.DateTime(nullable: false),
                        RobotId = c.Guid(nullable: false),
                        ProcessType = c.Int(nullable: false),
                        MachineId = c.Int(nullable: false),
                        QueueDefinitionId = c.Long(),
                        ProcessName = c.String(maxLength: 201),
                        WindowUri = c.Guid(),
                        ClickUri = c.Long(),
                        ElementId = c.String(),
                        IsIgnmored = c.Boolean(nullable: false, defaultValue: false),
                        Error = c.DateTime(),
                        JobId = c.Long(),
                    },
                annotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiErrorLog_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiErrorLog_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id);

            // Written as SQL so TimeStamp is stored descending after TenantId and
            // OrganizationUnitId, letting a per-tenant, per-unit query read the newest rows first
            // without a separate sort.
            Sql(@"CREATE NONCLUSTERED INDEX [IX_TenantId_OrganizationUnitId_TimeStamp] ON [stats].[ErrorLogs]
                ([TenantId] ASC,
                [OrganizationUnitId] ASC,
                [TimeStamp] DESC)");
            CreateIndex("stats.ErrorLogs", "RobotId", name: "IX_RobotId");
            CreateIndex("stats.ErrorLogs", "QueueDefinitionId", name: "IX_QueueDefinitionId");
            CreateIndex("stats.ErrorLogs", "ProcessName", name: "IX_ProcessName");
        }
        
        public override void Down()
        {
            // Indexes go before the table; the composite index made by raw SQL is dropped by its
            // name like the others.
            DropIndex("stats.ErrorLogs", "IX_ProcessName");
            DropIndex("stats.ErrorLogs", "IX_QueueDefinitionId");
            DropIndex("stats.ErrorLogs", "IX_RobotId");
            DropIndex("stats.ErrorLogs", "IX_TenantId_OrganizationUnitId_TimeStamp");
            // removedAnnotations repeats Up's two filter entries so the model's annotation state
            // returns to what it was before Up.
            DropTable("stats.ErrorLogs",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiErrorLog_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiErrorLog_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
