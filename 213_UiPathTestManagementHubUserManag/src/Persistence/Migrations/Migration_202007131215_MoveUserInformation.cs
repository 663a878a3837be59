/*
 * Moves FirstName and LastName from UserData onto Users in the tmusr schema. Up adds nullable
 * columns on Users, copies the values across rows joined on a matching Id, then drops the columns
 * from UserData. Down runs the same three steps in the other direction. The copy must run after
 * the new columns exist and before the source columns are dropped, or the names would be lost.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    [Tags("V1"), Tags("Development", "Staging", "Production")]
    [Migration(202007131215, TransactionBehavior.Default)]
    public class Migration_202007131215_MoveUserInformation : Migration
    {
        public override void Up()
        {
            Create
                .Column("FirstName")
                .OnTable("Users")
                .InSchema("tmusr")
                .AsString()
                .Nullable();

            Create
                .Column("LastName")
                .OnTable("Users")
                .InSchema("tmusr")
                .AsString()
                .Nullable();

            // This is an inner join, so a Users row with no UserData row of the same Id keeps NULL
            // names, and a UserData row with no matching user is not carried over.
            Execute.Sql(@"
                UPDATE usr
                SET
                    [FirstName] = usd.[FirstName],
                    [LastName] = usd.[LastName]
                FROM
                    [tmusr].[Users] usr
                    JOIN [tmusr].[UserData] usd ON usd.Id = usr.Id;
            ");

            // The drop happens only after the UPDATE above has copied the values.
            Delete
                .Column("FirstName")
                .FromTable("UserData")
                .InSchema("tmusr");

            Delete
                .Column("LastName")
                .FromTable("UserData")
                .InSchema("tmusr");
        }

        public override void Down()
        {
            Create
                .Column("FirstName")
                .OnTable("UserData")
                .InSchema("tmusr")
                .AsString()
                .Nullable();

            Create
                .Column("LastName")
                .OnTable("UserData")
                .InSchema("tmusr")
                .AsString()
                .Nullable();

            // The same inner join is used in reverse, so unmatched rows on either side neither
            // give nor get values.
            Execute.Sql(@"
                UPDATE usd
                SET
                    [FirstName] = usr.[FirstName],
                    [LastName] = usr.[LastName]
                FROM
                    [tmusr].[UserData] usd
                    JOIN [tmusr].[Users] usr ON usr.Id = usd.Id;
            ");

            Delete
                .Column("FirstName")
                .FromTable("Users")
                .InSchema("tmusr");

            Delete
                .Column("LastName")
                .FromTable("Users")
                .InSchema("tmusr");
        }
    }
}
