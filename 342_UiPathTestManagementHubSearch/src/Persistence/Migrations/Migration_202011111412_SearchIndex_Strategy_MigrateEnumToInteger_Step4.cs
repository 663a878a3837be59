/*
 * Final step: renames Strategy_New to Strategy, so queries that read Strategy now get the integer
 * column.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Search.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(Common.Database.CustomTokenGenerator.StageTag.Development, Common.Database.CustomTokenGenerator.StageTag.Staging, Common.Database.CustomTokenGenerator.StageTag.Production)]
    [Migration(202011111412, TransactionBehavior.Default)]
    public class Migration_202011111412_SearchIndex_Strategy_MigrateEnumToInteger_Step4 : Migration
    {
        public override void Up()
        {
            Rename
                .Column("Strategy_New")
                .OnTable("SearchIndex")
                .InSchema("tmsrch")
                .To("Strategy");
        }

        /// <summary>
        /// Rolling back renames it first so that step three's Down can create a fresh text Strategy
        /// column without a name clash.
        /// </summary>
        public override void Down()
        {
            Rename
                .Column("Strategy")
                .OnTable("SearchIndex")
                .InSchema("tmsrch")
                .To("Strategy_New");
        }
    }
}
