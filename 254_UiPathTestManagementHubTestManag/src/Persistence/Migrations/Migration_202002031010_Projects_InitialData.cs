/*
 * Seeds six sample projects into the Projects table of the dbo.proj schema. Their ids are reused
 * as project keys by the later seeds for requirements, project settings, test cases, test
 * executions and labels. Their prefix_key values show up in names such as TMH:1 or A:1. Down
 * throws, so the rows stay once applied.
 */
using System;
using FluentMigrator;
namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    /// <summary>
    /// Carries only the Development and V1 tags, while the label schema migration also lists
    /// Staging and Production, so tag filtering can keep these sample projects out of other
    /// environments. The version 202002031010 orders it after the label schema and before the test
    /// management seed.
    /// </summary>
    [Tags("Development")]
    [Tags("V1")]
    [Migration(202002031010)]
    public class Migration_202002031010_Projects_InitialData : Migration
    {
        // schema
        private const string ProjSchema = "dbo.proj";

        /// <summary>
        /// Uses fixed GUIDs and timestamps instead of generated ones, so every run produces the
        /// same ids and the later seeds can reference them by value.
        /// </summary>
        public override void Up()
        {
            // All six rows go into one insert expression against Projects in dbo.proj. The first
            // id, F9C34522, is the project that the first requirement, its settings row, test case
            // TMH:1, the test execution and the TAG1 label all point at. 39FB8295 serves the AVO
            // rows, and 075543EB and E4FDEE88 serve test cases A:1 and DP:1.
            Insert.IntoTable("Projects").InSchema(ProjSchema)
                .Row(new
                {
                    id = new Guid("F9C34522-4CA9-4718-A2EC-45D87B57B7E8"),
                    name = "Test Management Hub",
                    prefix_key = "TMH",
                    description = "This is the description for the project Test Mangement Hub",
                    created = new DateTime(2019, 12, 12, 12, 12, 9),
                    created_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                    updated = new DateTime(2019, 12, 12, 12, 12, 9),
                    updated_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6")
                })
                .Row(new
                {
                    id = new Guid("39FB8295-ED8D-4497-9525-217E0970CEA2"),
                    name = "Avocodo Project",
                    prefix_key = "AVO",
                    description = "The description for the project Avocodo",
                    created = new DateTime(2019, 12, 13, 14, 21, 17),
                    created_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                    updated = new DateTime(2019, 12, 12, 14, 21, 17),
                    updated_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6")
                })
                .Row(new
                {
                    id = new Guid("FBAF6B55-A2EC-4C35-B49E-315EB5B495BF"),
                    name = "Integration Testing",
                    prefix_key = "IT",
                    description = "Some tests in an integrated area",
                    created = new DateTime(2020, 1, 1, 6, 16, 33),
                    created_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                    updated = new DateTime(2020, 1, 1, 6, 16, 33),
                    updated_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6")
                })
                .Row(new
                {
                    id = new Guid("075543EB-1AF6-426B-AB6D-A4019A5B42C4"),
                    name = "ACME",
                    prefix_key = "A",
                    description = "American Company that Manufactures/Makes Everything",
                    created = new DateTime(2010, 3, 3, 19, 16, 33),
                    created_by = new Guid("EE80A842-250B-401F-AE1D-9B0E09979FEC"),
                    updated = new DateTime(2020, 3, 3, 19, 16, 33),
                    updated_by = new Guid("EE80A842-250B-401F-AE1D-9B0E09979FEC")
                })
                .Row(new
                {
                    id = new Guid("5E2752C3-80D0-43BC-A726-563020238472"),
                    name = "John Doe Male",
                    prefix_key = "JDM",
                    description = "Project to test if John Doe exists",
                    created = new DateTime(2014, 6, 6, 18, 32, 33),
                    created_by = new Guid("EE80A842-250B-401F-AE1D-9B0E09979FEC"),
                    updated = new DateTime(2014, 6, 6, 18, 32, 33),
                    updated_by = new Guid("EE80A842-250B-401F-AE1D-9B0E09979FEC")
                })
                .Row(new
                {
                    id = new Guid("E4FDEE88-789A-4809-8F52-408A465601CA"),
                    name = "Dummy Project",
                    prefix_key = "DP",
                    description = "Crash test dummies",
                    created = new DateTime(2015, 9, 9, 10, 32, 33),
                    created_by = new Guid("7C7C0F17-F012-40CF-B530-8E907689EBE6"),
                    updated = new DateTime(2015, 9, 9, 11, 16, 33),
                    updated_by = new Guid("EE80A842-250B-401F-AE1D-9B0E09979FEC")
                    }
                ).ToLowerInsert();
            }

            /// <summary>
            /// Throws NotSupportedException, so a rollback past this version stops here and the
            /// seeded projects have to be removed by other means.
            /// </summary>
            public override void Down()
            {
                throw new NotSupportedException();
            }
        }
    }
