/*
 * Creates the user login table inside its own schema, for every environment tag. The seed and
 * rename migrations with higher numbers expect both this schema and this table to exist, and
 * FluentMigrator applies migrations in order of their number.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    /// <summary>
    /// Migration to add UserAuth table
    /// </summary>
    [Migration(201912181225)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_201912181225_UserAuth_Initial: Migration
    {
        /// <summary>
        /// A single schema name that contains a dot, not a database-qualified name; this is why the
        /// rename migration later brackets it as [dbo.userauth].
        /// </summary>
        private const string UsrAuthSchema = "dbo.userauth";

        /// <inheritdoc />
        public override void Up()
        {
            // The schema has to exist before the table can be created in it.
            Create.Schema(UsrAuthSchema);
            // The database fills id with a new GUID when an insert leaves it out. Because
            // user_name is unique, inserting a second row with the same name fails.
            Create.Table("UserAuth").InSchema(UsrAuthSchema)
                .WithColumn("id").AsGuid().PrimaryKey().NotNullable().WithDefaultValue(SystemMethods.NewGuid)
                .WithColumn("user_name").AsString().NotNullable().Unique()
                .WithColumn("password").AsString().Nullable()
                .WithColumn("source").AsString().NotNullable()
                .WithColumn("is_active").AsBoolean().NotNullable()
                .WithColumn("identity_provider_id").AsGuid().Nullable()
                .WithColumn("is_admin").AsBoolean().Nullable()
                .WithColumn("tenant").AsString().Nullable();
        }

        /// <inheritdoc />
        public override void Down()
        {
            // Rolling back this migration throws instead of dropping the table.
            throw new System.NotSupportedException();
        }
    }
}
