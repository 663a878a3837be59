/*
 * Contracts for resolving a connection string and for building a query executor bound to it and to
 * a unit-of-work provider.
 */
using UiPath.Platform.DatabaseOperations.Core.Transactions;

namespace UiPath.Platform.DatabaseOperations.Core.DataAccess
{
    public interface ISqlConnectionStringResolver
    {
        string GetConnectionString();
    }

    public interface ISqlExecutorFactory
    {
        ISqlQueryExecutor CreateExecutor(string connectionString, IUnitOfWorkProvider unitOfWorkProvider);
    }
}
