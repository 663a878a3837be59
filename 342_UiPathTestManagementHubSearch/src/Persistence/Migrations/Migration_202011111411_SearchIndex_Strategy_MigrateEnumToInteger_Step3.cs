/*
 * Drops the old text Strategy column once its values live in Strategy_New, so after Up the text
 * values are gone and can only come back through the 0/1 mapping.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Search.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(Common.Database.CustomTokenGenerator.StageTag.Development, Common.Database.CustomTokenGenerator.StageTag.Staging, Common.Database.CustomTokenGenerator.StageTag.Production)]
    [Migration(202011111411, TransactionBehavior.Default)]
    public class Migration_202011111411_SearchIndex_Strategy_MigrateEnumToInteger_Step3 : Migration
    {
        public override void Up()
        {
            Delete
                .Column("Strategy")
                .FromTable("SearchIndex")
                .InSchema("tmsrch");
        }

        /// <summary>
        /// Recreated as nullable because existing rows have no text to put in it yet; step two's
        /// Down fills it from the integer column and then makes it NOT NULL.
        /// </summary>
        public override void Down()
        {
            Create
                .Column("Strategy")
                .OnTable("SearchIndex")
                .InSchema("tmsrch")
                .AsString(255)
                .Nullable();
        }
    }
}
