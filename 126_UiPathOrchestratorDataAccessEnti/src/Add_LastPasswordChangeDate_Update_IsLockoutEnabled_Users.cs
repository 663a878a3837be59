/*
 * Adds a non-null UTC timestamp column for the last password change to the Users table. It stamps
 * every existing row with one time taken when Up runs, and turns lockout on for all users. Down
 * drops the column and turns lockout off for all users.
 */
namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    using Abp.Timing;
    using System;
    using System.Data.Entity.Migrations;
    using System.Diagnostics;
    using UiPath.Orchestrator.DataAccess.EntityFramework.Util;

    public partial class Add_LastPasswordChangeDate_Update_IsLockoutEnabled_Users : DbMigration
    {
        /// <summary>
        /// The format string supplies the quotes around the value, so the argument is the bare text
        /// that ToSqlString returns.
        /// </summary>
        private const string UpdateUsersFormat = "UPDATE [dbo].[Users] SET [LastPasswordChangeDate] = '{0}'";
        private const string UpdateUsersIsLockout = "UPDATE [dbo].[Users] SET [IsLockoutEnabled] = {0}";

        public override void Up()
        {
            AddColumn("dbo.Users", "LastPasswordChangeDate", c => c.DateTime(nullable: false, defaultValueSql: "GETUTCDATE()"));

            // The time is read once, so every existing row gets the same value. Rows added later
            // get the GETUTCDATE() default.
            string sqlUpdate = string.Format(UpdateUsersFormat, DateTime.UtcNow.ToSqlString());
            Trace.WriteLine(sqlUpdate);
            Sql(sqlUpdate);

            // There is no WHERE clause, so every user row is set to 1.
            string sqlUpdateIsLockout = string.Format(UpdateUsersIsLockout, 1);
            Trace.WriteLine(sqlUpdateIsLockout);
            Sql(sqlUpdateIsLockout);
        }

        public override void Down()
        {
            DropColumn("dbo.Users", "LastPasswordChangeDate");

            string sqlUpdateIsLockout = string.Format(UpdateUsersIsLockout, 0);
            Trace.WriteLine(sqlUpdateIsLockout);
            Sql(sqlUpdateIsLockout);
        }
    }
}
