/*
 * Adds full-text indexes on ObjKey and Name for three tmcore tables, and on Name for ObjectLabels;
 * Down drops all four.
 */
namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// Runs outside a transaction, like the catalog migration it depends on.
/// </summary>
[Migration(202101121300, TransactionBehavior.None)]
[Tags("Feature_SqlServerFullTextSearch")]
public class Migration_202101121300_FullTextSearchIndices : Migration
{
    public override void Up()
    {
        // No catalog is named, so each index goes into the default catalog, SearchCatalog; each
        // KEY INDEX must be a unique single-column index on its table.
        var sql = $@"
                CREATE FULLTEXT INDEX ON tmcore.TestCases (ObjKey, Name) KEY INDEX PK_Testcases;
                CREATE FULLTEXT INDEX ON tmcore.Requirements (ObjKey, Name) KEY INDEX PK_Requirements;
                CREATE FULLTEXT INDEX ON tmcore.TestSets (ObjKey, Name) KEY INDEX PK_Testsets;
                CREATE FULLTEXT INDEX ON tmcore.ObjectLabels (Name) KEY INDEX PK_ObjectLabels;
            ";
        Execute.Sql(sql);
    }

    public override void Down()
    {
        var sql = @"
                DROP FULLTEXT INDEX ON tmcore.TestCases; 
                DROP FULLTEXT INDEX ON tmcore.Requirements; 
                DROP FULLTEXT INDEX ON tmcore.TestSets; 
                DROP FULLTEXT INDEX ON tmcore.ObjectLabels; 
            ";
        Execute.Sql(sql);
    }
}
