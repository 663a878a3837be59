/*
 * Entity Framework migration that adds an ExecutionMedia table tied to Jobs and Robots and adds a
 * ProcessSettings text column to Releases. Up creates the table with its key, foreign keys and
 * indexes, then adds the column. Down undoes those steps, ending with dropping the table and its
 * filter annotations.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class Add_Execution_Media_Table_And_ProcessSettings_To_Releases_Table : DbMigration
    {
        public override void Up()
        {
            // The three annotations attach the organization unit, tenant and soft delete dynamic
            // filter definitions to this table, and Down removes the same three. Both foreign keys
            // use cascade delete, so deleting a Job or a Robot also deletes its ExecutionMedia
            // rows. JobId and RobotId each get their own index.
            CreateTable(
                "dbo.ExecutionMedia",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Name = c.String(maxLength: 255),
                        Path = c.String(maxLength: 255),
                        JobId = c.Long(nullable: false),
                        RobotId = c.Long(nullable: false),
                        Type = c.Int(nullable: false),
                        TenantId = c.Long(nullable: false),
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
                    { "DynamicFilter_UiExecutionMedia_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiExecutionMedia_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiExecutionMedia_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Jobs", t => t.JobId, cascadeDelete: true)
                .ForeignKey("dbo.Robots", t => t.RobotId, cascadeDelete: true)
                .Index(t => t.JobId)
                .Index(t => t.RobotId);

            // The column has no maxLength and no nullable flag, so it is created as unbounded,
            // nullable text, and existing Releases rows get null.
            AddColumn("dbo.Releases", "ProcessSettings", c => c.String());
        }
        
        public override void Down()
        {
            // Foreign keys and their indexes are removed before the table, in the reverse order of
            // Up.
            DropForeignKey("dbo.ExecutionMedia", "RobotId", "dbo.Robots");
            DropForeignKey("dbo.ExecutionMedia", "JobId", "dbo.Jobs");
            DropIndex("dbo.ExecutionMedia", new[] { "RobotId" });
            DropIndex("dbo.ExecutionMedia", new[] { "JobId" });
            // Any ProcessSettings values stored in Releases are lost when this runs.
            DropColumn("dbo.Releases", "ProcessSettings");
            DropTable("dbo.ExecutionMedia",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiExecutionMedia_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiExecutionMedia_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiExecutionMedia_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
