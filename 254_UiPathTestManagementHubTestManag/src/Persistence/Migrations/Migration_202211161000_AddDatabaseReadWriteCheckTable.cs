/*
 * Creates a tmcore.DatabaseCheck table with a non-null Guid Id and a non-null Created time; Down
 * drops the table with any rows.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production"), Migration(202211161000, TransactionBehavior.None)]
    public class Migration_202211161000_AddDatabaseReadWriteCheckTable : Migration
    {
        public override void Up()
        {
            this.Create.Table("DatabaseCheck")
                .InSchema("tmcore")
                .WithColumn("Id").AsGuid().NotNullable()
                .WithColumn("Created").AsDateTime().NotNullable();
        }

        public override void Down()
        {
            this.Delete.Table("DatabaseCheck").InSchema("tmcore");
        }
    }
}
