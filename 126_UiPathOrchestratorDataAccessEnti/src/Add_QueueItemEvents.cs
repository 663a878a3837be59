/*
 * Entity Framework migration that creates the QueueItemEvents table, with its primary key, three
 * foreign keys and indexes, and adds a nullable ReviewerUserId reference from QueueItems to Users.
 * Down undoes each step of Up in reverse dependency order, so the two methods must be changed
 * together.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Migrations;
    
    public partial class Add_QueueItemEvents : DbMigration
    {
        public override void Up()
        {
            // The QueueItemId and UserId foreign keys cascade on delete, so removing a queue item
            // or a user also removes its events. ReviewerUserId is nullable and does not cascade.
            // The two dynamic-filter annotations are attached to the table here and removed again
            // by Down.
            CreateTable(
                    "dbo.QueueItemEvents",
                    c => new
                        {
                            Id = c.Long(nullable: false, identity: true),
                            EventType = c.Int(nullable: false),
                            QueueItemId = c.Long(nullable: false),
                            UserId = c.Long(nullable: false),
                            TimeStamp = c.DateTime(nullable: false),
                            NewState = c.Int(nullable: false),
                            NewLockExpiration = c.Long(nullable: false),
                            TenantId = c.Int(nullable: false),
                            NewReviewStatus = c.Int(nullable: false),
                            ReviewerUserId = c.Long(),
                            CreationTime = c.DateTime(nullable: false),
                            CreatorUserId = c.Long(),
                        },
                    annotations: new Dictionary<string, object>
                    {
                        { "DynamicFilter_UiQueueItemEvent_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_UiQueueItemEvent_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.QueueItems", t => t.QueueItemId, cascadeDelete: true)
                .ForeignKey("dbo.Users", t => t.ReviewerUserId)
                .ForeignKey("dbo.Users", t => t.UserId, cascadeDelete: true)
                .Index(t => t.QueueItemId)
                .Index(t => t.UserId)
                .Index(t => t.ReviewerUserId);
            
            // Non-unique composite index ordered by QueueItemId then TimeStamp. It has an explicit
            // name so that Down can drop it by that name.
            CreateIndex("dbo.QueueItemEvents", new[] { "QueueItemId", "TimeStamp" }, false, "IX_QueueItemEventsTimestamp");
            // The column is nullable, so existing QueueItems rows stay valid without a value.
            AddColumn("dbo.QueueItems", "ReviewerUserId", c => c.Long());
            CreateIndex("dbo.QueueItems", "ReviewerUserId");
            AddForeignKey("dbo.QueueItems", "ReviewerUserId", "dbo.Users", "Id");
            
        }
        
        public override void Down()
        {
            // Constraints and indexes are dropped before the column and the table they depend on,
            // because SQL Server refuses to drop a column or table that a foreign key or index
            // still references.
            DropIndex("dbo.QueueItemEvents", "IX_QueueItemEventsTimestamp");
            DropForeignKey("dbo.QueueItemEvents", "UserId", "dbo.Users");
            DropForeignKey("dbo.QueueItemEvents", "ReviewerUserId", "dbo.Users");
            DropForeignKey("dbo.QueueItemEvents", "QueueItemId", "dbo.QueueItems");
            DropForeignKey("dbo.QueueItems", "ReviewerUserId", "dbo.Users");
            DropIndex("dbo.QueueItemEvents", new[] { "ReviewerUserId" });
            DropIndex("dbo.QueueItemEvents", new[] { "UserId" });
            DropIndex("dbo.QueueItemEvents", new[] { "QueueItemId" });
            DropIndex("dbo.QueueItems", new[] { "ReviewerUserId" });
            DropColumn("dbo.QueueItems", "ReviewerUserId");
            // The removed annotations must match the two added in Up.
            DropTable("dbo.QueueItemEvents",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiQueueItemEvent_MustHaveOrganizationUnit", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiQueueItemEvent_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
