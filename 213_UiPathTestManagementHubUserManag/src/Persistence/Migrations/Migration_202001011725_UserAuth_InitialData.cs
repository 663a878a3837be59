/*
 * Seeds three active login rows into UserAuth, and only under the Development tag. It depends on
 * the table-creating migration, which runs first because its number is lower. The profile seed
 * reuses these three GUIDs, so each login row matches one profile row by id.
 */
using FluentMigrator;
using System;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    /// <summary>
    /// Migration to add UserAuth initial entries
    /// </summary>
    [Migration(202001011725)]
    [Tags("V1")]
    [Tags("Development")]
    public class Migration_202001011725_UserAuth_InitialData : Migration
    {
        /// <summary>
        /// Has to equal the schema name used when the table was created, or the insert targets a
        /// schema that does not exist.
        /// </summary>
        private const string UsrAuthSchema = "dbo.userauth";

        /// <inheritdoc />
        public override void Up()
        {
            // The ids are fixed rather than left to the column default so the profile seed can
            // reuse them. Omitted columns (identity_provider_id, is_admin, tenant) stay null,
            // which their nullable definitions allow. source marks every row as written by this
            // migration. Running the insert again against an already seeded table fails on the
            // unique user_name constraint.
            Insert.IntoTable("UserAuth").InSchema(UsrAuthSchema)
                .Row(new
                {
                    id = Guid.Parse("7c7c0f17-f012-40cf-b530-8e907689ebe6"),
                    is_active = true,
                    user_name = "<client-id>",
                    password = "<password>",
                    source = "DataMigration202001011725Initial"
                })
                .Row(new
                {
                    id = Guid.Parse("ee80a842-250b-401f-ae1d-9b0e09979fec"),
                    is_active = true,
                    user_name = "jdoe",
                    password = "<password>",
                    source = "DataMigration202001011725Initial"
                })
                .Row(new
                {
                    id = Guid.Parse("74dde091-4a16-4225-aea9-5c3a27b2d996"),
                    is_active = true,
                    user_name = "test-manager",
                    password = "<password>",
                    source = "DataMigration202001011725Initial"
                }).ToLowerInsert();
        }

        /// <inheritdoc />
        public override void Down()
        {
            // This migration has no rollback; reverting it throws.
            throw new System.NotSupportedException();
        }
    }
}
