/*
 * Creates the user profile table in its own schema, whose name contains a dot, for every
 * environment tag. Its id lines up with UserAuth ids only through the matching GUIDs the seeds
 * insert; no foreign key joins the two tables.
 */
using System;
using FluentMigrator;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    /// <summary>
    /// Migration to add UserManagement table
    /// </summary>
    [Migration(202001151015)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202001151015_UserManagment_Initial: Migration
    {
        /// <summary>
        /// One schema name that contains a dot, which the later rename migration brackets as
        /// [dbo.usermgmt].
        /// </summary>
        private const string UsrMngSchema = "dbo.usermgmt";

        /// <inheritdoc />
        public override void Up()
        {
            Create.Schema(UsrMngSchema);
            // Passing Int32.MaxValue as the length makes FluentMigrator choose an unbounded string
            // type, so a long JSON settings document is not cut off.
            Create.Table("UserManagement").InSchema(UsrMngSchema)
                .WithColumn("id").AsGuid().PrimaryKey().NotNullable().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("first_name").AsString().NotNullable()
                .WithColumn("last_name").AsString().NotNullable()
                .WithColumn("settings").AsString(Int32.MaxValue).NotNullable();
        }

        /// <inheritdoc />
        public override void Down()
        {
            // Reverting this migration throws instead of dropping the table.
            throw new System.NotSupportedException();
        }
    }
}
