using System.Data;
using Microsoft.EntityFrameworkCore;

namespace DataMigrator.Cli;

public static class DbContextTransactionExtensions
{
    /// <summary>
    /// Runs the operation in a transaction under the context's execution strategy, so a transient
    /// failure retries the whole operation. The transaction commits when the operation returns
    /// true and rolls back when it returns false or throws; the operation's result is returned.
    /// </summary>
    public static Task<bool> ExecuteResilientTransactionAsync(this DbContext dbContext, Func<Task<bool>> operation, IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        => dbContext.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            await using var transaction = await dbContext.Database.BeginTransactionAsync(isolationLevel);
            var result = await operation();
            if (result)
            {
                await transaction.CommitAsync();
            }
            else
            {
                await transaction.RollbackAsync();
            }

            return result;
        });
}
