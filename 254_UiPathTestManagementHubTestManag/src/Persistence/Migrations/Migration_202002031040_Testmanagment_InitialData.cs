/*
 * Seeds sample test management data into the dbo.tstmng schema: four test cases, four ordered
 * steps for the first of them, one settings row per seeded project and two requirements. Up calls
 * the four private helpers in a fixed order, writing the test cases before the steps that carry
 * the first case's id. Every row points at project ids from the projects seed, whose lower version
 * number makes it run first. Down throws, so the data cannot be rolled back by this migration.
 */
using System;
using System.Collections.Generic;
using FluentMigrator;
namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// Carries the same Development and V1 tags as the projects seed whose ids it uses.
    /// </summary>
    [Tags("Development")]
    [Tags("V1")]
    [Migration(202002031040)]
    public class Migration_202002031040_Testmanagment_InitialData : Migration
    {
        // schema
        private const string TstMngSchema = "dbo.tstmng";
        /// <summary>
        /// Table names shared by the test case and step inserts; the requirement and settings
        /// tables are named inline.
        /// </summary>
        private const string TABLE_TESTCASES = "Testcases";
        private const string TABLE_TESTSTEPS = "Teststeps";

        /// <summary>
        /// Cases go in before steps because each step names test case C8CBFB35 as its testcaseId.
        /// Settings and requirements refer only to project rows from the earlier projects seed.
        /// </summary>
        public override void Up()
        {
            CreateTestCaseData();
            CreateTestStepData();
            CreateProjectSettingsData();
            CreateRequirementData();
        }
        /// <summary>
        /// Adds two top-level requirements, one for project TMH and one for AVO, with parentid and
        /// userstory both set to Guid.Empty.
        /// </summary>
        private void CreateRequirementData()
        {
            // The names follow the prefix:number form used by the test cases and use 2 where the
            // test cases of the same projects use 1.
            Insert.IntoTable("Requirements").InSchema(TstMngSchema)
                .Row(new
                {
                    id = Guid.Parse("88c8efc2-c001-4ac1-ac94-0d6ce620868e"),
                    name = "TMH:2",
                    title = "TMH Requirement",
                    description = "This is a requirement of the project Test Management Hub",
                    parentid = Guid.Empty,
                    projectId = new Guid("F9C34522-4CA9-4718-A2EC-45D87B57B7E8"),
                    created = new DateTime(2020, 2, 2, 11, 27, 33),
                    created_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                    updated = new DateTime(2020, 2, 2, 11, 27, 33),
                    updated_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                    userstory = Guid.Empty
                })
                .Row(new
                {
                    id = Guid.Parse("7ce44a1c-ab35-445a-a6fb-7c44b427871e"),
                    name = "AVO:2",
                    title = "Avocodo Requirement",
                    description = "This is a requirement of the project Avocodo",
                    parentid = Guid.Empty,
                    projectId = new Guid("39FB8295-ED8D-4497-9525-217E0970CEA2"),
                    created = new DateTime(2020, 2, 2, 12, 27, 33),
                    created_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                    updated = new DateTime(2020, 2, 2, 13, 27, 33),
                    updated_by = new Guid("EE80A842-250B-401F-AE1D-9B0E09979FEC"),
                    userstory = Guid.Empty
                }).ToLowerInsert();

            }

        /// <summary>
        /// Writes one settings row for each of the six seeded projects, matched by projectId. Every
        /// row has width 250 and a zoom of 0, 1 or 2.
        /// </summary>
        private void CreateProjectSettingsData()
        {
            Insert.IntoTable("ProjectSettings").InSchema(TstMngSchema)
            .Row(new
            {
                id = Guid.Parse("5fc03c70-c7c7-4818-89d3-9950b84e3837"),
                projectId = new Guid("F9C34522-4CA9-4718-A2EC-45D87B57B7E8"),
                prefixKey = "TMH",
                testManagerWidth = 250,
                testManagerZoom = 2,
            })
                .Row(new
                {
                    id = Guid.Parse("d25ffbf3-0bff-49d7-88a8-5615c74e21c1"),
                    projectId = new Guid("39FB8295-ED8D-4497-9525-217E0970CEA2"),
                    prefixKey = "AVO",
                    testManagerWidth = 250,
                    testManagerZoom = 2,
                })
                .Row(new
                {
                    id = Guid.Parse("e5a6beb0-6106-4359-b948-2d952756a64e"),
                    projectId = new Guid("FBAF6B55-A2EC-4C35-B49E-315EB5B495BF"),
                    prefixKey = "IT",
                    testManagerWidth = 250,
                    testManagerZoom = 0,
                })
                .Row(new
                {
                    id = Guid.Parse("33612726-86a6-4318-87d7-d5838c645233"),
                    projectId = new Guid("075543EB-1AF6-426B-AB6D-A4019A5B42C4"),
                    prefixKey = "ACME",
                    testManagerWidth = 250,
                    testManagerZoom = 1,
                })
                .Row(new
                {
                    id = Guid.Parse("921d33e3-1379-49f7-ab9b-ef1d0aa98a3e"),
                    projectId = new Guid("5E2752C3-80D0-43BC-A726-563020238472"),
                    prefixKey = "JDM",
                    testManagerWidth = 250,
                    testManagerZoom = 0,
                })
                .Row(new
                {
                    id = Guid.Parse("a99181b2-838e-4413-91af-867cf254ac65"),
                    projectId = new Guid("E4FDEE88-789A-4809-8F52-408A465601CA"),
                    prefixKey = "DP",
                    testManagerWidth = 250,
                    testManagerZoom = 1,
                    }
                ).ToLowerInsert();

        }

        /// <summary>
        /// Seeds four steps for test case TMH:1, with one insert expression per step, numbered 0 to
        /// 3 by stepOrderId.
        /// </summary>
        private void CreateTestStepData()
        {
            // This is the same GUID as the TMH:1 test case, written in upper case. Guid.Parse
            // ignores case, so C8CBFB35 and c8cbfb35 give equal values.
            var id = Guid.Parse("C8CBFB35-BCB4-4FDF-8C35-EDAA09A0361C");

            // The list's order fixes each step's position: the GUID at index 0 becomes stepOrderId
            // 0, and so on. Adding a GUID here adds a step.
            var idsteps = new List<Guid>()
            {
                Guid.Parse("c02612eb-8b14-46ae-baf6-447144eb2e0a"),
                Guid.Parse("2f685c21-84cc-4344-8cba-780a395a6990"),
                Guid.Parse("03d8c676-a306-498b-b496-a5c4f7393a8b"),
                Guid.Parse("335ac0c4-0500-4d13-8265-44e75294f48a")
            };

            // i runs from 0 to 3 over the four ids and drives both stepOrderId and the text. For i
            // = 2, the row gets id 03d8c676 with action2, description2 and result2.
            for (int i = 0; i < idsteps.Count; i++)
            {
                // A new insert expression is built on each pass, so the four steps are four
                // separate inserts into Teststeps.
                Insert.IntoTable(TABLE_TESTSTEPS).InSchema(TstMngSchema)
                .Row(new
                {
                    id = idsteps[i],
                    testcaseId = id,
                    stepOrderId = i,
                    action = "action" + i.ToString(),
                    description = "description" + i.ToString(),
                    expected = "result" + i.ToString()
                }).ToLowerInsert();
            }
        }

        /// <summary>
        /// Seeds one test case each for projects TMH, AVO, ACME and DP. All are top level, with
        /// parentid Guid.Empty, and each sits in its own group GUID.
        /// </summary>
        private void CreateTestCaseData()
        {
            // customFields is free text: the rows hold a JSON object, an XML fragment and a
            // semicolon-separated list, so nothing here enforces one format. The test execution
            // seed repeats these ids, versions and aliases in the TestCases table of dbo.tstexe.
            Insert.IntoTable(TABLE_TESTCASES).InSchema(TstMngSchema)
                .Row(new
                {
                    id = Guid.Parse("c8cbfb35-bcb4-4fdf-8c35-edaa09a0361c"),
                    name = "TMH:1",
                    version = "1.0",
                    alias = "Test Case Management Hub",
                    customFields = @"{""key"":""TMH - key"", ""value"":""TMH - value""}",
                    description = "This is the description for the Test Case Management Hub",
                    group = new Guid("18465710-F9C1-4BB8-8EA9-2325F14626F6"),
                    parentid = Guid.Empty,
                    projectId = new Guid("F9C34522-4CA9-4718-A2EC-45D87B57B7E8"),
                    created = new DateTime(2019, 12, 12, 12, 12, 9),
                    created_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                    updated = new DateTime(2019, 12, 12, 12, 12, 9),
                    updated_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6")
                })
                .Row(new
                {
                    id = Guid.Parse("a407cb35-3c2c-47a7-9542-d3843e88c0b0"),
                    name = "AVO:1",
                    version = "1.0",
                    alias = "Avocodo Test Case",
                    customFields = @"{""key"":""fruit"", ""value"":""avocado""}",
                    description = "The description for the Test Case Avocodo",
                    group = new Guid("B79588F5-862C-4935-A77C-A817B228C223"),
                    parentid = Guid.Empty,
                    projectId = new Guid("39FB8295-ED8D-4497-9525-217E0970CEA2"),
                    created = new DateTime(2019, 12, 12, 12, 12, 9),
                    created_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                    updated = new DateTime(2019, 12, 12, 12, 12, 9),
                    updated_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6")
                    }
                )
                .Row(new
                {
                    id = Guid.Parse("cf54983a-d617-4024-b92b-2fcab0aac498"),
                    name = "A:1",
                    version = "2.0",
                    alias = "ACME",
                    customFields = "<xml>everything</xml>",
                    description = "American Company that Manufactures/Makes Everything",
                    group = new Guid("0CC115DA-4056-4F03-8DF1-6DFF28880AC3"),
                    parentid = Guid.Empty,
                    projectId = new Guid("075543EB-1AF6-426B-AB6D-A4019A5B42C4"),
                    created = new DateTime(2010, 3, 3, 19, 16, 33),
                    created_by = new Guid("EE80A842-250B-401F-AE1D-9B0E09979FEC"),
                    updated = new DateTime(2010, 3, 3, 19, 16, 33),
                    updated_by = new Guid("EE80A842-250B-401F-AE1D-9B0E09979FEC")
                })
                .Row(new
                {
                    id = Guid.Parse("f1dfb415-bc8b-46e6-bfd2-99f648383ae3"),
                    name = "DP:1",
                    version = "1.0-cr",
                    alias = "Dummy Projects",
                    customFields = "car;crash;dummy;",
                    description = "Crash test dummy Testcase",
                    group = new Guid("6BA4B2E3-CE7D-4D1B-A424-7811D2E28068"),
                    parentid = Guid.Empty,
                    projectId = new Guid("E4FDEE88-789A-4809-8F52-408A465601CA"),
                    created = new DateTime(2015, 9, 9, 10, 32, 33),
                    created_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                    updated = new DateTime(2015, 9, 10, 14, 55, 21),
                    updated_by = new Guid("EE80A842-250B-401F-AE1D-9B0E09979FEC"),
                    }
                ).ToLowerInsert();

        }
        /// <summary>
        /// Throws NotSupportedException, so this seed cannot be reverted through the runner.
        /// </summary>
        public override void Down()
        {
            throw new NotSupportedException();
        }
    }
}
