/*
 * Widens ExpectedResult on tmcore.TestSteps and TestStepLogs to a nullable string of unlimited
 * length. Down shrinks both back to FluentMigrator's default string length, altering the two
 * tables in the reverse of Up's order.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202307170000)]
    [ExcludeFromCodeCoverage]
    public class Migration_202307170000_UpdateTestStepColumnExpectedResult : Migration
    {
        public override void Up()
        {
            Alter.Table("TestSteps").InSchema("tmcore")
                .AlterColumn("ExpectedResult").AsString(int.MaxValue).Nullable();

            Alter.Table("TestStepLogs").InSchema("tmcore")
                .AlterColumn("ExpectedResult").AsString(int.MaxValue).Nullable();
        }

        public override void Down()
        {
            Alter.Table("TestStepLogs").InSchema("tmcore")
                .AlterColumn("ExpectedResult").AsString().Nullable();

            Alter.Table("TestSteps").InSchema("tmcore")
                .AlterColumn("ExpectedResult").AsString().Nullable();
        }
    }
}
