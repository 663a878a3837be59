/*
 * Adds a required TenantId GUID column to tmcore.TestCaseLogAssertions, and Down drops it again.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [ExcludeFromCodeCoverage]
    [Migration(202208251030)] // yyyyMMddHHmm
    [Tags("Development", "Staging", "Production")]
    [Tags("V1")]
    public class Migration_202208251030_AddColumnTenantId_To_TestCaseLogAssertion : Migration
    {
        public override void Up()
        {
            // No default value is given, so adding this NOT NULL column succeeds only while the
            // table holds no rows.
            Create.Column("TenantId")
                .OnTable("TestCaseLogAssertions")
                .InSchema("tmcore")
                .AsGuid()
                .NotNullable();
        }

        public override void Down()
        {
            Delete.Column("TenantId")
                .FromTable("TestCaseLogAssertions")
                .InSchema("tmcore");
        }
    }
}
