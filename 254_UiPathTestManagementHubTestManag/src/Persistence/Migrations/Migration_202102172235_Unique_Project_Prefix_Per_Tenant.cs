/*
 * Makes project prefixes unique per tenant instead of across all tenants, on both Projects and
 * ProjectSettings. For example, tenants A and B may now both use the prefix TC, but one tenant
 * still cannot have it twice.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

[ExcludeFromCodeCoverage]
[Tags("V1")]
[Tags("Development", "Staging", "Production")]
[Migration(202102172235)]
public class Migration_202102172235_Unique_Project_Prefix_Per_Tenant : Migration
{
    public override void Up()
    {
        // The global constraint is dropped first; otherwise the same prefix in a second tenant
        // would still be rejected.
        Delete.UniqueConstraint("UQ_project_prefix").FromTable("Projects").InSchema("tmcore");

        Create.Index("IX_Projects_TenantId_ProjectPrefix").OnTable("Projects").InSchema("tmcore")
            .OnColumn("TenantId").Ascending()
            .OnColumn("ProjectPrefix").Ascending()
            .WithOptions().Unique();

        // ProjectSettings gets the same change, but its old rule is an index rather than a
        // constraint.
        Delete.Index("IX_ProjectSettings_project_prefix").OnTable("ProjectSettings").InSchema("tmcore");

        Create.Index("IX_ProjectSettings_TenantId_ProjectPrefix").OnTable("ProjectSettings").InSchema("tmcore")
            .OnColumn("TenantId").Ascending()
            .OnColumn("ProjectPrefix").Ascending()
            .WithOptions().Unique();
    }

    /// <summary>
    /// Undoes Up in reverse order. Recreating the global unique index and constraint fails if two
    /// tenants already share a prefix.
    /// </summary>
    public override void Down()
    {
        Delete.Index("IX_ProjectSettings_TenantId_ProjectPrefix").OnTable("ProjectSettings").InSchema("tmcore");

        Create.Index("IX_ProjectSettings_project_prefix").OnTable("ProjectSettings").InSchema("tmcore")
            .OnColumn("ProjectPrefix").Ascending()
            .WithOptions().Unique();

        Delete.Index("IX_Projects_TenantId_ProjectPrefix").OnTable("Projects").InSchema("tmcore");

        Create.UniqueConstraint("UQ_project_prefix")
            .OnTable("Projects")
            .WithSchema("tmcore")
            .Columns("ProjectPrefix");
    }
}
