/*
 * Builds a SqlQueryExecutor for a given connection string and passes it the supplied unit-of-work
 * provider.
 */
using UiPath.Platform.DatabaseOperations.Core.Transactions;

namespace UiPath.Platform.DatabaseOperations.Core.DataAccess;

public class DefaultSqlExecutorFactory : ISqlExecutorFactory
{
    public ISqlQueryExecutor CreateExecutor(string connectionString, IUnitOfWorkProvider unitOfWorkProvider)
    {
        return new SqlQueryExecutor(connectionString, unitOfWorkProvider);
    }
}
