/*
 * Seeds three profile rows under the Development tag only, one for each seeded login. Each row's
 * id equals the GUID of its UserAuth seed row. All three rows get the same JSON settings text,
 * which GetDefaultSettings builds by serializing an anonymous object with Json.NET.
 */
using FluentMigrator;
using FluentMigrator.Expressions;
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.UserManagement.Persistence.Migrations
{
    /// <summary>
    /// Migration to add UserManagement entries
    /// </summary>
    [Migration(202001151615)]
    [Tags("V1")]
    [Tags("Development")]
    public class Migration_202001151615_UserManagment_InitialData : Migration
    {
        private const string UsrMngSchema = "dbo.usermgmt";

        /// <inheritdoc />
        public override void Up()
        {
            // id is set explicitly rather than left to the column default so that each profile
            // matches its login row. settings is not nullable, so every row has to supply it.
            Insert.IntoTable("UserManagement").InSchema(UsrMngSchema)
                .Row(new
                {
                    first_name = "WebApi",
                    last_name = "ApiClientUser",
                    id = Guid.Parse("7c7c0f17-f012-40cf-b530-8e907689ebe6"),
                    settings = GetDefaultSettings()
                })
                .Row(new
                {
                    first_name = "Jane",
                    last_name = "Doe",
                    id = Guid.Parse("ee80a842-250b-401f-ae1d-9b0e09979fec"),
                    settings = GetDefaultSettings()
                })
                .Row(new
                {
                    first_name = "Test",
                    last_name = "Manager",
                    id = Guid.Parse("74dde091-4a16-4225-aea9-5c3a27b2d996"),
                    settings = GetDefaultSettings()
                }).ToLowerInsert();
        }

        /// <summary>
        /// Builds the string again on each call; all three rows therefore receive identical,
        /// separate copies of the same text.
        /// </summary>
        private string GetDefaultSettings()
        {
            // Json.NET uses the anonymous property names as JSON keys, so the stored text reads
            // {"user_settings":{"sort":{"test_case":"desc(updated)","project":"asc(name)"},"filter":{...}}}.
            var settings = new
            {
                user_settings = new
                {
                    sort = new
                    {
                        test_case = "desc(updated)",
                        project = "asc(name)"
                    },
                    filter = new
                    {
                        test_case = "this is a filter",
                        project = "this is another filter"
                    }       
                }
            };

            // With no formatting argument the output is compact, with no indentation or line
            // breaks.
            return JsonConvert.SerializeObject(settings);
        }

        /// <inheritdoc />
        public override void Down()
        {
            // Reverting this seed throws rather than deleting the rows.
            throw new System.NotSupportedException();
        }
    }
}
