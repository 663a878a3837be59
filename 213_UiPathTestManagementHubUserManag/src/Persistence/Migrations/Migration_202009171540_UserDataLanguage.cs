/*
 * Adds a nullable Language column of up to 20 characters to tmusr.UserData; the auto-reversing
 * base derives the rollback, which drops it.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production")]
    [Migration(202009171540, TransactionBehavior.Default)]
    public class Migration_202009171540_UserDataLanguage : AutoReversingMigration
    {
        public override void Up()
        {
            Create
                .Column("Language")
                .OnTable("UserData")
                .InSchema("tmusr")
                .AsString(20)
                .Nullable();
        }
    }
}
