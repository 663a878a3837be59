/*
 * Adds soft-delete columns to tmcore.TestCases through a shared helper; as an
 * AutoReversingMigration, FluentMigrator derives Down from the expressions that helper registers
 * in Up.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202306260605)]
    [ExcludeFromCodeCoverage]
    public class Migration_202306260605_MakeTestCaseSoftDeletable : AutoReversingMigration
    {
        public override void Up()
        {
            this.CreateSoftDeleteColumns("TestCases", "tmcore");
        }
    }
}
