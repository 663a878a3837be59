/*
 * Creates SearchCatalog as the default full-text catalog. Before that, it checks that full-text
 * search is installed on the server and stops with a dedicated exception if it is not.
 */
using System.Data;
using UiPath.TestManagementHub.Common.Exceptions;

namespace UiPath.TestManagementHub.TestManagement.Persistence.Migrations;

/// <summary>
/// TransactionBehavior.None because SQL Server does not allow full-text catalog statements inside a
/// user transaction; the tag limits this to runs that select the full-text feature.
/// </summary>
[Migration(202101111300, TransactionBehavior.None)]
[Tags("Feature_SqlServerFullTextSearch")]
public class Migration_202101111300_FullTextSearchCatalog : Migration
{
    public override void Up()
    {
        // Runs before the catalog statement, so a server without full-text search fails here
        // instead of at CREATE.
        Execute.WithConnection(EnsureFullTextSearchInstalled);

        var sql = "CREATE FULLTEXT CATALOG SearchCatalog AS DEFAULT";
        Execute.Sql(sql);
    }

    private void EnsureFullTextSearchInstalled(IDbConnection connection, IDbTransaction transaction)
    {
        using var command = connection.CreateCommand();

        command.CommandText = "SELECT FULLTEXTSERVICEPROPERTY('IsFulltextInstalled')";
        command.Transaction = transaction;

        // The property returns 1 when full-text is installed and 0 otherwise; Convert.ToBoolean
        // maps these to true and false.
        var result = Convert.ToBoolean(command.ExecuteScalar());

        if (!result)
        {
            throw new FullTextSearchNotInstalledException();
        }
    }

    public override void Down()
    {
        var sql = "DROP FULLTEXT CATALOG SearchCatalog";
        Execute.Sql(sql);
    }
}
