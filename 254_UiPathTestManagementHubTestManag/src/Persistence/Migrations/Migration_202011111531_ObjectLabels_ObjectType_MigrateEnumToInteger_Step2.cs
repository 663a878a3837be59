/*
 * Copies each string ObjectType into the integer ObjectType_New and then makes the integer column
 * NOT NULL; Down maps the integers back into the string column.
 */
using FluentMigrator;
using UiPath.TestManagementHub.Common.Database;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations
{
    [Migration(202011111531)]
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    public class Migration_202011111531_ObjectLabels_ObjectType_MigrateEnumToInteger_Step2 : Migration
    {
        public override void Up()
        {
            // LOWER makes the match case-insensitive, so both 'TestCase' and 'testcase' become 3.
            // The CASE has no ELSE, so any other value leaves NULL, and the NOT NULL alter below
            // then fails.
            this.Execute.Sql(@"
                UPDATE
                  [tmcore].[ObjectLabels]
                SET
                  [ObjectType_New] = CASE
                    WHEN LOWER([ObjectType]) = 'project' THEN 1
                    WHEN LOWER([ObjectType]) = 'requirement' THEN 2
                    WHEN LOWER([ObjectType]) = 'testcase' THEN 3
                    WHEN LOWER([ObjectType]) = 'testset' THEN 4
                    WHEN LOWER([ObjectType]) = 'testexecution' THEN 5
                  END;
            ");
            this.Alter.Column("ObjectType_New").OnTable("ObjectLabels").InSchema("tmcore").AsInt32().NotNullable();
        }

        public override void Down()
        {
            // Down writes PascalCase spellings, so 2 always comes back as 'Requirement'. It runs
            // after Step3's Down has recreated ObjectType as a nullable string, and the alter
            // below then makes that column NOT NULL.
            this.Execute.Sql(@"
                UPDATE
                  [tmcore].[ObjectLabels]
                SET
                  [ObjectType] = CASE
                    WHEN [ObjectType_New] = 1 THEN 'Project'
                    WHEN [ObjectType_New] = 2 THEN 'Requirement'
                    WHEN [ObjectType_New] = 3 THEN 'TestCase'
                    WHEN [ObjectType_New] = 4 THEN 'TestSet'
                    WHEN [ObjectType_New] = 5 THEN 'TestExecution'
                END;
            ");
            this.Alter.Column("ObjectType").OnTable("ObjectLabels").InSchema("tmcore").AsString(255).NotNullable();
        }
    }
}
