/*
 * Registers a dynamic filter annotation on the dbo.Permissions table and removes it again. Up sets
 * the annotation from null to the filter definition type name, and Down does the reverse. The
 * column list in both methods matches and describes the table as it stands; AlterTableAnnotations
 * changes only table annotations, so no column is created or changed. The Designer partial
 * supplies the migration Id and the stored target model.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Infrastructure.Annotations;
    using System.Data.Entity.Migrations;
    
    public partial class Add_DisablePermissionsFilter : DbMigration
    {
        /// <summary>
        /// Adds the annotation with no old value, so the model now records the filter on this
        /// table.
        /// </summary>
        public override void Up()
        {
            // The anonymous column object must list the table's current columns because
            // AlterTableAnnotations takes the column model along with the annotation change.
            AlterTableAnnotations(
                "dbo.Permissions",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(),
                        Name = c.String(nullable: false, maxLength: 128),
                        IsGranted = c.Boolean(nullable: false),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                        RoleId = c.Long(),
                        UserId = c.Int(),
                        OrganizationUnitId = c.String(nullable: false, maxLength: 128),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_RolePermissionSetting_DisablePermissionsFilter", new AnnotationValues(oldValue: null, newValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition") },
                });
        }
        
        /// <summary>
        /// Exact inverse of Up: the annotation goes from the definition name back to null.
        /// </summary>
        public override void Down()
        {
            // Uses the same column list as Up so that only the annotation differs between the two
            // directions.
            AlterTableAnnotations(
                "dbo.Permissions",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        TenantId = c.Int(),
                        Name = c.String(nullable: false, maxLength: 128),
                        IsGranted = c.Boolean(nullable: false),
                        CreationTime = c.DateTime(nullable: false),
                        CreatorUserId = c.Long(),
                        RoleId = c.Long(),
                        UserId = c.Int(),
                        OrganizationUnitId = c.String(nullable: false, maxLength: 128),
                    },
                annotations: new Dictionary<string, AnnotationValues>
                {
                    { "DynamicFilter_RolePermissionSetting_DisablePermissionsFilter", new AnnotationValues(oldValue: "EntityFramework.DynamicFilters.DynamicFilterDefinition", newValue: null) },
                });
        }
    }
}
