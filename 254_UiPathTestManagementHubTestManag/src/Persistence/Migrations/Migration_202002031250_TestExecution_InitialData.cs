/*
 * Seeds one finished test execution for project TMH in the dbo.tstexe schema, one log row tying
 * test case TMH:1 to that execution, and copies of the four test cases' id, version and alias. The
 * ids match those of the test management seed, which runs first by version number. Down throws.
 */
using System;
using FluentMigrator;
namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Tags("Development")]
    [Tags("V1")]
    [Migration(202002031250)]
    public class Migration_202002031250_TestExecution_InitialData : Migration
    {
        private const string TstExeSchema = "dbo.tstexe";
        /// <summary>
        /// Spelled TestCases here; it is a table in dbo.tstexe, distinct from Testcases in
        /// dbo.tstmng.
        /// </summary>
        private const string TABLE_TESTCASE = "TestCases";
        public override void Up()
        {

            // The execution id c5a7e643 is fixed so the log row below can point at it as
            // testexecutionid.
            Insert.IntoTable("TestExecutions").InSchema(TstExeSchema)
                .Row(new
                {
                    id = Guid.Parse("c5a7e643-854b-4776-bfa3-8962ab098de4"),
                    name = "TMHUB Test Execution",
                    description = "Test Execution description",
                    endtime = new DateTime(2020, 1, 1, 14, 16, 33),
                    starttime = new DateTime(2020, 1, 1, 15, 33, 1),
                    projectId = new Guid("F9C34522-4CA9-4718-A2EC-45D87B57B7E8"),
                    source = "TestManager",
                    status = "Finished",
                    created = new DateTime(2020, 1, 1, 12, 0, 0),
                    created_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                    updated = new DateTime(2020, 1, 1, 12, 0, 0),
                    updated_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                }
                ).ToLowerInsert();

            // Writes one log for test case C8CBFB35 in execution c5a7e643, with no id column of
            // its own, earlyfinish false, an empty error and an empty JSON array as result.
            Insert.IntoTable("TestCaseLogs").InSchema(TstExeSchema)
                .Row(new
                {
                    testcaseid = Guid.Parse("C8CBFB35-BCB4-4FDF-8C35-EDAA09A0361C"),
                    testexecutionid = Guid.Parse("c5a7e643-854b-4776-bfa3-8962ab098de4"),
                    attachments_report = "",
                    attachments_screenshot = "1.0",
                    attachments_video = "",
                    attachments_additional = "Passed",
                    earlyfinish = false,
                    starttime = new DateTime(2020, 1, 1, 14, 16, 33),
                    endtime = new DateTime(2020, 1, 1, 15, 33, 1),
                    executor = "WebApi",
                    error = "",
                    result = "[]"
                }
                ).ToLowerInsert();


            // Four rows mirror the id, version and alias of test cases TMH:1, AVO:1, A:1 and DP:1.
            // A change to those values in the test management seed would need the same change
            // here.
            Insert.IntoTable(TABLE_TESTCASE).InSchema(TstExeSchema)
                .Row(new
                {
                    id = Guid.Parse("C8CBFB35-BCB4-4FDF-8C35-EDAA09A0361C"),
                    version = "1.0",
                    alias = "Test Case Management Hub",
                }
                )
                .Row(new
                {
                    id = Guid.Parse("a407cb35-3c2c-47a7-9542-d3843e88c0b0"),
                    version = "1.0",
                    alias = "Avocodo Test Case",
                })
                .Row(new
                {
                    id = Guid.Parse("cf54983a-d617-4024-b92b-2fcab0aac498"),
                    version = "2.0",
                    alias = "ACME",
                })
                .Row(new
                {
                    id = Guid.Parse("f1dfb415-bc8b-46e6-bfd2-99f648383ae3"),
                    version = "1.0-cr",
                    alias = "Dummy Projects",
                }
                ).ToLowerInsert();
        }

        /// <summary>
        /// Throws NotSupportedException, so the runner cannot roll this seed back.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
