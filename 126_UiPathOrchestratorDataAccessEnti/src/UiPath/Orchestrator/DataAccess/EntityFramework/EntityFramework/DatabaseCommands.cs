using System.Data.SqlClient;
using Abp.Dependency;
using Abp.EntityFramework;
using UiPath.Orchestrator.Core.Database;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework
{
    /// <summary>
    /// The database commands over the context of the current unit of work: the named lock is SQL
    /// Server's exclusive application lock, owned by the transaction. Another database has no
    /// application locks (and lets one writer write at a time): there the call takes none.
    /// </summary>
    public class DatabaseCommands : IDatabaseCommands, ITransientDependency
    {
        private readonly IDbContextProvider<UiPathDbContext> _dbContextProvider;

        public DatabaseCommands(IDbContextProvider<UiPathDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public async Task LockTransactionAsync(string lockName)
        {
            var database = _dbContextProvider.GetDbContext().Database;
            if (database.Connection is not SqlConnection)
            {
                return;
            }

            // A negative result is a lock that was not granted (timeout, deadlock, cancellation).
            var result = await database.SqlQuery<int>(
                "DECLARE @result int; EXEC @result = sp_getapplock @Resource = @lockName, @LockMode = 'Exclusive', @LockOwner = 'Transaction'; SELECT @result",
                new SqlParameter("@lockName", lockName)).FirstAsync();
            if (result < 0)
            {
                throw new InvalidOperationException($"The database lock '{lockName}' was not granted ({result}).");
            }
        }
    }
}
