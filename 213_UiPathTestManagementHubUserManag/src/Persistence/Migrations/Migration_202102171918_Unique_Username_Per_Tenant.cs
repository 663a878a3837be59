/*
 * Replaces the single-column UserName index on tmusr.Users with a unique index on TenantId plus
 * UserName. A user name may repeat across tenants but not within one.
 */
using System.Diagnostics.CodeAnalysis;
using FluentMigrator;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production")]
    [Migration(202102171918, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202102171918_Unique_Username_Per_Tenant : Migration
    {
        public override void Up()
        {
            Delete.Index("IX_UserAuth_user_name").OnTable("Users").InSchema("tmusr");

            // Creation fails if existing rows already share a TenantId and UserName pair.
            Create
                .Index("IX_Users_TenantId_UserName")
                .OnTable("Users")
                .InSchema("tmusr")
                .OnColumn("TenantId").Ascending()
                .OnColumn("UserName").Ascending()
                .WithOptions().Unique();
        }

        public override void Down()
        {
            Delete.Index("IX_Users_TenantId_UserName").OnTable("Users").InSchema("tmusr");
            // Rollback restores a plain, non-unique index on UserName alone.
            Create.Index("IX_UserAuth_user_name").OnTable("Users").InSchema("tmusr").OnColumn("UserName");
        }
    }
}
