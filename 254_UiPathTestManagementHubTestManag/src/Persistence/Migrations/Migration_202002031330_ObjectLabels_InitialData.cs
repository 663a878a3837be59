/*
 * Seeds one label, TAG1, on test case TMH:1 of project TMH in the ObjectLabels table. Down throws,
 * so it cannot be undone.
 */
using System;
using FluentMigrator;
namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("Development")]
    [Tags("V1")]
    [Migration(202002031330)]
    public class Migration_202002031330_ObjectLabels_InitialData : Migration
    {
        // schema
        private const string LblSchema = "dbo.label";

        public override void Up()
        {
            // object_id and project_id reuse the seeded test case and project ids. Because of the
            // unique object_id plus name constraint, a second TAG1 for this test case would be
            // rejected.
            Insert.IntoTable("ObjectLabels").InSchema(LblSchema)
                .Row(new
                {
                    id = Guid.Parse("9862abb0-6516-450c-924f-952aca9f03ef"),
                    object_id = new Guid("C8CBFB35-BCB4-4FDF-8C35-EDAA09A0361C"), // TestCaseId
                    project_id = new Guid("F9C34522-4CA9-4718-A2EC-45D87B57B7E8"), // ProjectId
                    object_type = "TestCase",
                    name = "TAG1",
                    description = "",
                    created = new DateTime(2020, 02, 3, 13, 40, 12),
                    created_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                    updated = new DateTime(2020, 02, 3, 13, 40, 12),
                    updated_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6")
                }).ToLowerInsert();
        }
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
