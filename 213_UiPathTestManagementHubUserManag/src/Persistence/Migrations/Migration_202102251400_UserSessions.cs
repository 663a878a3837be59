/*
 * Creates the tmusr.UserSessions table, which holds per-user session tokens keyed by a GUID Id,
 * and gives Id a database-side default. Down drops the table and, with it, that default
 * constraint.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production")]
    [Migration(202102251400)]
    public class Migration_202102251400_UserSessions : Migration
    {
        public override void Up()
        {
            // AsString(int.MaxValue) makes the token and Sid columns unbounded NVARCHAR(MAX) on
            // SQL Server.
            Create
                .Table("UserSessions")
                .InSchema("tmusr")
                .WithColumn("Id").AsGuid().NotNullable().PrimaryKey()
                .WithColumn("UserId").AsGuid().NotNullable()
                .WithColumn("IdToken").AsString(int.MaxValue).Nullable()
                .WithColumn("AccessToken").AsString(int.MaxValue).Nullable()
                .WithColumn("AccessTokenValidTo").AsDateTime().Nullable()
                .WithColumn("RefreshToken").AsString(int.MaxValue).Nullable()
                .WithColumn("Sid").AsString(int.MaxValue).Nullable()
                .WithColumn("Created").AsDateTime()
                .WithColumn("Updated").AsDateTime()
                .WithColumn("TenantId").AsGuid().NotNullable();

            // Raw SQL is used because the default calls the database function dbo.FastGuid on
            // NEWID(). The constraint name DF_UserSessions_Id is the one a later migration targets
            // when it switches defaults.
            Execute.Sql(@"ALTER TABLE [tmusr].[UserSessions]
                ADD CONSTRAINT [DF_UserSessions_Id] DEFAULT (dbo.FastGuid(NEWID())) FOR [Id]
            ");
        }

        public override void Down()
        {
            Delete.Table("UserSessions").InSchema("tmusr");
        }
    }
}
