/*
 * Copies each row's text ObjectType into the integer ObjectType_New and then makes the new column
 * NOT NULL; Down writes the text back from the integers.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Attachment.Persistence.Migrations
{
    [Tags("V1")]
    [Tags("Development", "Staging", "Production")]
    [Migration(202011111036)]
    public class Migration_202011111036_Attachments_ObjectType_MigrateEnumToInteger_Step2 : Migration
    {
        public override void Up()
        {
            // Matching is case-insensitive through LOWER: 'TestCase' becomes 'testcase' and stores
            // 3. With no ELSE, a value outside the four names leaves NULL, and the NOT NULL change
            // below then fails.
            var rawSql = @"
                UPDATE
                  [tmatt].[Attachments]
                SET
                  [ObjectType_New] = CASE
                    WHEN LOWER([ObjectType]) = 'requirement' THEN 2
                    WHEN LOWER([ObjectType]) = 'testcase' THEN 3
                    WHEN LOWER([ObjectType]) = 'testset' THEN 4
                    WHEN LOWER([ObjectType]) = 'testexecution' THEN 5
                  END;
            ";

            Execute.Sql(rawSql);

            Alter
                .Column("ObjectType_New")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .AsInt32()
                .NotNullable();
        }

        public override void Down()
        {
            var rawSql = @"
                UPDATE
                  [tmatt].[Attachments]
                SET
                  [ObjectType] = CASE
                    WHEN [ObjectType_New] = 2 THEN 'requirement'
                    WHEN [ObjectType_New] = 3 THEN 'testcase'
                    WHEN [ObjectType_New] = 4 THEN 'testset'
                    WHEN [ObjectType_New] = 5 THEN 'testexecution'
                END;
            ";

            Execute.Sql(rawSql);

            // Step 3's Down recreated ObjectType as nullable; this makes it NOT NULL again once it
            // is filled.
            Alter
                .Column("ObjectType")
                .OnTable("Attachments")
                .InSchema("tmatt")
                .AsString(255)
                .NotNullable();
        }
    }
}
