/*
 * Turns the stoplist off on all four full-text indexes so that common words are indexed and can be
 * searched; Down restores the SYSTEM stoplist.
 */
namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// Runs outside a transaction, like the other full-text migrations, and needs the indexes from
/// 202101121300 to exist.
/// </summary>
[Migration(202102260830, TransactionBehavior.None)]
[Tags("Feature_SqlServerFullTextSearch")]
public class Migration_202102260830_FullTextSearchStopList : Migration
{
    public override void Up()
    {
        var sql = @"
                ALTER FULLTEXT INDEX ON tmcore.TestCases SET STOPLIST = OFF;
                ALTER FULLTEXT INDEX ON tmcore.Requirements SET STOPLIST = OFF;
                ALTER FULLTEXT INDEX ON tmcore.TestSets SET STOPLIST = OFF;
                ALTER FULLTEXT INDEX ON tmcore.ObjectLabels SET STOPLIST = OFF";
        Execute.Sql(sql);
    }

    public override void Down()
    {
        // SYSTEM is the built-in SQL Server stoplist, so common words are excluded from the
        // indexes again.
        var sql = @"
                ALTER FULLTEXT INDEX ON tmcore.TestCases SET STOPLIST = SYSTEM;
                ALTER FULLTEXT INDEX ON tmcore.Requirements SET STOPLIST = SYSTEM;
                ALTER FULLTEXT INDEX ON tmcore.TestSets SET STOPLIST = SYSTEM;
                ALTER FULLTEXT INDEX ON tmcore.ObjectLabels SET STOPLIST = SYSTEM";
        Execute.Sql(sql);
    }
}
