/*
 * Seeds four TestCases rows into the orch schema, all under the same automation project name, each
 * with its own fixed id, project id and automation id. It only inserts into the table created by
 * the initial migration, so that migration must already have run. Unlike the schema migrations, it
 * carries only the Development tag, and its Down throws, so a rollback does not remove these rows.
 */
using FluentMigrator;
using System;

namespace UiPath.TestManagementHub.Orchestrator.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development")]
    [Migration(202003201100)]
    // ReSharper disable once InconsistentNaming
    public class Migration_202003201100_Orchestrator_InitialData : Migration
    {
        private const string OrchSchema = "dbo.orch";

        public override void Up()
        {
            // The rows are chained on one insert expression. Each anonymous object's property
            // names must match the TestCases column names, and each id must be unique because it
            // is the primary key.
            Insert.IntoTable("TestCases").InSchema(OrchSchema)
                .Row(new
                {
                    id = new Guid("c8cbfb35-bcb4-4fdf-8c35-edaa09a0361c"),
                    project_id = new Guid("18465710-F9C1-4BB8-8EA9-2325F14626F6"),
                    automation_id = new Guid("f9c34522-4ca9-4718-a2ec-45d87b57b7e8"),
                    automation_test_case_name = "Testautomation 1",
                    automation_project_name = "Testautomation Projekt 1"
                })
                .Row(new
                {
                    id = new Guid("a407cb35-3c2c-47a7-9542-d3843e88c0b0"),
                    project_id = new Guid("B79588F5-862C-4935-A77C-A817B228C223"),
                    automation_id = new Guid("39fb8295-ed8d-4497-9525-217e0970cea2"),
                    automation_test_case_name = "Testautomation 2",
                    automation_project_name = "Testautomation Projekt 1"
                })
                .Row(new
                {
                    id = new Guid("cf54983a-d617-4024-b92b-2fcab0aac498"),
                    project_id = new Guid("0CC115DA-4056-4F03-8DF1-6DFF28880AC3"),
                    automation_id = new Guid("075543eb-1af6-426b-ab6d-a4019a5b42c4"),
                    automation_test_case_name = "Testautomation 3",
                    automation_project_name = "Testautomation Projekt 1"
                })
                .Row(new
                {
                    id = new Guid("f1dfb415-bc8b-46e6-bfd2-99f648383ae3"),
                    project_id = new Guid("6BA4B2E3-CE7D-4D1B-A424-7811D2E28068"),
                    automation_id = new Guid("e4fdee88-789a-4809-8f52-408a465601ca"),
                    automation_test_case_name = "Testautomation 4",
                    automation_project_name = "Testautomation Projekt 1"
                })
                .ToLowerInsert();
        }

        public override void Down() => throw new System.NotSupportedException();
    }
}
