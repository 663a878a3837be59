/*
 * Adds a nullable ObjectType text column of up to 30 characters to tmusr.Users, and existing rows
 * get NULL. Down drops the column, losing any values stored in it.
 */
using FluentMigrator;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production")]
    [Migration(202203140800, TransactionBehavior.Default)]
    [ExcludeFromCodeCoverage]
    public class Migration_202203140800_UserType : Migration
    {
        public override void Up()
        {
            Create
                .Column("ObjectType")
                .OnTable("Users")
                .InSchema("tmusr")
                .AsString(30)
                .Nullable();
        }

        public override void Down()
        {
            Delete
                .Column("ObjectType")
                .FromTable("Users")
                .InSchema("tmusr");
        }
    }
}
