/*
 * Adds webhook storage and webhook permissions as an Entity Framework migration. Up first runs one
 * SQL statement per entry in the shared Permissions map, then creates a Webhooks table and a
 * WebhookEvents child table that references it. Down deletes the same permission keys and then
 * drops the foreign key, indexes and tables in reverse dependency order. Because both directions
 * read the one static map, adding an entry affects Up and Down alike.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Collections.Generic;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

    public partial class Webhooks_Schema : DbMigration
    {
        /// <summary>
        /// Each key is a new permission name and its value is the existing permission passed to the
        /// clone query in Up; Down reads only the keys.
        /// </summary>
        static readonly Dictionary<string, string> Permissions = new Dictionary<string, string>()
        {
            { "Webhooks", "Robots" },
            { "Webhooks.View", "Robots.View" },
            { "Webhooks.Edit", "Robots.Edit" },
            { "Webhooks.Create", "Robots.Create" },
            { "Webhooks.Delete", "Robots.Delete" }
        };

        public override void Up()
        {
            // Each pair yields one Sql call, for example "Webhooks.Edit" cloned from
            // "Robots.Edit", queued before the tables are created.
            foreach (var kvp in Permissions)
            {
                Sql(SqlCommandsHelpers.GetClonePermissionsQuery(kvp.Key, kvp.Value));
            }

            // The two dynamic filter annotations are attached to this table, and the IX_Tenant
            // index covers TenantId and IsDeleted together.
            CreateTable(
                "dbo.Webhooks",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(nullable: false),
                        Url = c.String(nullable: false, maxLength: 2000),
                        IsEnabled = c.Boolean(nullable: false),
                        Token = c.String(maxLength: 100),
                        IncludeSensitiveData = c.Boolean(nullable: false),
                        IncludeCredentials = c.Boolean(nullable: false),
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
                        { "DynamicFilter_UiWebhook_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                        { "DynamicFilter_UiWebhook_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    })
                .PrimaryKey(t => t.Id)
                .Index(t => new { t.TenantId, t.IsDeleted }, name: "IX_Tenant");
            
            // The unique (WebhookId, EventType) index allows each event type at most once per
            // webhook, and cascade delete removes a webhook's event rows with it.
            CreateTable(
                "dbo.WebhookEvents",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        WebhookId = c.Long(nullable: false),
                        EventType = c.String(nullable: false, maxLength: 50),
                    })
                .PrimaryKey(t => new { t.Id, t.WebhookId })
                .ForeignKey("dbo.Webhooks", t => t.WebhookId, cascadeDelete: true)
                .Index(t => new { t.WebhookId, t.EventType }, unique: true, name: "UQ_Webhook_EventType");
        }
        
        public override void Down()
        {
            foreach (var kvp in Permissions)
            {
                Sql(SqlCommandsHelpers.GetDeletePermissionsQuery(kvp.Key));
            }

            // The foreign key and indexes go first, and WebhookEvents is dropped before Webhooks
            // because it references that table.
            DropForeignKey("dbo.WebhookEvents", "WebhookId", "dbo.Webhooks");
            DropIndex("dbo.WebhookEvents", "UQ_Webhook_EventType");
            DropIndex("dbo.Webhooks", "IX_Tenant");
            DropTable("dbo.WebhookEvents");
            // removedAnnotations lists the same two filter annotations that Up added, so they are
            // removed along with the table.
            DropTable("dbo.Webhooks",
                removedAnnotations: new Dictionary<string, object>
                {
                    { "DynamicFilter_UiWebhook_MustHaveTenant", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                    { "DynamicFilter_UiWebhook_SoftDelete", "EntityFramework.DynamicFilters.DynamicFilterDefinition" },
                });
        }
    }
}
