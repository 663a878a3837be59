/*
 * Renames the UserAuth table in the tmusr schema to Users and adds two columns to it. Because the
 * class is an auto-reversing migration, its rollback is derived from Up by undoing these steps.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production")]
    [Migration(202007091110, TransactionBehavior.Default)]
    public class Migration_202007091110_RenamesAndAddEmailAndHasRequestedAccess : AutoReversingMigration
    {
        public override void Up()
        {
            Rename
                .Table("UserAuth")
                .InSchema("tmusr")
                .To("Users");

            Create
                .Column("Email")
                .OnTable("Users")
                .InSchema("tmusr")
                .AsString(255)
                .Nullable();

            // The false default gives every existing row a value, which a NOT NULL column added to
            // a populated table needs.
            Create
                .Column("HasRequestedAccess")
                .OnTable("Users")
                .InSchema("tmusr")
                .AsBoolean()
                .NotNullable()
                .WithDefaultValue(false);
        }
    }
}
