using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.2.0-61023")]
    public sealed class JobEvents : DbMigration, IMigrationMetadata
    {
        public override void Up()
        {
            string table = "dbo.JobEvents";

            var dynamicFilters = new Dictionary<string, object>
            {
                { 
                    "DynamicFilter_UiJobEvent_MustHaveOrganizationUnit",
                    "EntityFramework.DynamicFilters.DynamicFilterDefinition" 
                },
                { 
                    "DynamicFilter_UiJobEvent_MustHaveTenant",
                    "EntityFramework.DynamicFilters.DynamicFilterDefinition"
                }
            };

            var tableBuilder = CreateTable(table, c => new
            {
                Id = c.Long(nullable: false, identity: true),
                Type = c.Int(nullable: false),
                JobId = c.Long(nullable: false),
                RobotId = c.Long(),
                UserId = c.Long(),
                Data = c.String(),
                OrganizationUnitId = c.Long(nullable: false),
                Source = c.Int(nullable: false),
                TenantId = c.Int(nullable: false),
                CreationTime = c.DateTime(nullable: false),
                CreatorUserId = c.Long(),
            }, dynamicFilters);
            tableBuilder.PrimaryKey(t => t.Id);
            tableBuilder.ForeignKey("dbo.Users", t => t.CreatorUserId, cascadeDelete: false);
            tableBuilder.ForeignKey("dbo.Jobs", t => t.JobId, cascadeDelete: true);
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.JobEvents", "JobId", "dbo.Jobs");
            DropForeignKey("dbo.JobEvents", "CreatorUserId", "dbo.Users");

            DropTable("dbo.JobEvents", new Dictionary<string, object>
            {
                { 
                    "DynamicFilter_UiJobEvent_MustHaveOrganizationUnit",
                    "EntityFramework.DynamicFilters.DynamicFilterDefinition" 
                },
                { 
                    "DynamicFilter_UiJobEvent_MustHaveTenant",
                    "EntityFramework.DynamicFilters.DynamicFilterDefinition" 
                }
            });
        }

        string IMigrationMetadata.Id
        {
            get { return "201906270853057_JobEvents"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(JobEvents));
    }
}
