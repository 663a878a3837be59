/*
 * First of four steps that turn SearchIndex.Strategy from text into an integer: it adds an empty
 * Strategy_New column beside the old one, and Down drops it again.
 */
using FluentMigrator;

namespace UiPath.TestManagementHub.Search.Persistence.Migrations
{
    [Tags("V1")]
    [Tags(Common.Database.CustomTokenGenerator.StageTag.Development, Common.Database.CustomTokenGenerator.StageTag.Staging, Common.Database.CustomTokenGenerator.StageTag.Production)]
    [Migration(202011111409, TransactionBehavior.Default)]
    public class Migration_202011111409_SearchIndex_Strategy_MigrateEnumToInteger_Step1 : Migration
    {
        public override void Up()
        {
            // Must be nullable because existing rows have no value yet; step two fills it and only
            // then makes it NOT NULL.
            Create
                .Column("Strategy_New")
                .OnTable("SearchIndex")
                .InSchema("tmsrch")
                .AsInt32()
                .Nullable();
        }

        public override void Down()
        {
            Delete
                .Column("Strategy_New")
                .FromTable("SearchIndex")
                .InSchema("tmsrch");
        }
    }
}
