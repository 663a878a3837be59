/*
 * Creates and removes the dbo.Tasks table through Entity Framework migrations. Up builds the table
 * with an identity key, a rowversion column and a nullable link to dbo.Users. Down undoes these
 * steps in reverse order.
 */
using System;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Builders;
using EntityFramework.DynamicFilters;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class Add_Tasks_Table : DbMigration
    {
        /// <summary>
        /// Defines every column explicitly, so later changes to the entity classes do not alter
        /// what this migration creates.
        /// </summary>
        public override void Up()
        {
            // Timestamp is a rowversion column that the server updates on each write.
            // AssignedToUserId is nullable, so a task can exist without an assignee, and it gets
            // an index as well as a foreign key to dbo.Users. The two annotations record the
            // tenant and organization-unit dynamic filters on this table.
            CreateTable(
                    "dbo.Tasks",
                    c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Title = c.String(nullable: false, maxLength: 512),
                        Priority = c.Int(nullable: false),
                        FinalPolicyResult = c.Int(nullable: false),
                        AssignedToUserId = c.Long(),
                        CreatedUiPathXOrganizationID = c.String(),
                        Data = c.String(),
                        Action = c.String(),
                        ProcessingMode = c.Int(nullable: false),
                        TenantId = c.Int(nullable: false),
                        OrganizationUnitId = c.Long(nullable: false),
                        Timestamp = c.Binary(nullable: false, fixedLength: true, timestamp: true, storeType: "rowversion"),
                        LastModificationTime = c.DateTime(),
                        LastModifierUserId = c.Long(),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                    },
                    annotations: new Dictionary<string, object>
                    {
                        { "DynamicFilter_UiTask_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_UiTask_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.Users", t => t.AssignedToUserId)
                .Index(t => t.AssignedToUserId);
            
        }
        
        /// <summary>
        /// Runs the inverse of Up, so the removal steps follow the reverse of the creation order.
        /// </summary>
        public override void Down()
        {
            // Removes the foreign key to dbo.Users before the index and the table it belongs to.
            DropForeignKey("dbo.Tasks", "AssignedToUserId", "dbo.Users");
            DropIndex("dbo.Tasks", new[] { "AssignedToUserId" });
            // The removed annotations match the two that Up added with the table.
            DropTable("dbo.Tasks",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiTask_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiTask_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
