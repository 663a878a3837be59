/*
 * Lets code that holds a plain IUnitOfWork use its Entity Framework features. GetDbContext,
 * GetDbContextAsync and SaveChangesAsync reject a null unit of work, reject one that is not an
 * IEFUnitOfWork, and otherwise forward the call. UseDbContextConnection and
 * UseDbContextConnectionAsync work the other way, handing an existing context's connection and
 * current transaction to the unit of work under a connection string.
 */
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFramework.Transactions
{
    public static class UnitOfWorkExtensions
    {
        public static async Task<TDbContext> GetDbContextAsync<TDbContext>(this IUnitOfWork uow, string connectionString, CancellationToken ct = default(CancellationToken))
                    where TDbContext : DbContext
        {
            if (uow == null)
                throw new ArgumentNullException(nameof(uow));

            // Throws ArgumentException for unit-of-work types without DbContext support, for
            // example a non-EF implementation.
            if (!(uow is IEFUnitOfWork efUow))
                throw new ArgumentException(uow.GetType().FullName + " does not support accessing DbContext instances");

            return await efUow.GetDbContextAsync<TDbContext>(connectionString, ct);
        }

        public static TDbContext GetDbContext<TDbContext>(this IUnitOfWork uow, string connectionString)
                    where TDbContext : DbContext
        {
            if (uow == null)
                throw new ArgumentNullException(nameof(uow));

            if (!(uow is IEFUnitOfWork efUow))
                throw new ArgumentException(uow.GetType().FullName + " does not support accessing DbContext instances");

            return efUow.GetDbContext<TDbContext>(connectionString);
        }

        public static async Task UseDbContextConnectionAsync(this IUnitOfWork uow, DbContext dbContext, string connectionString, CancellationToken ct = default(CancellationToken))
        {
            // The transaction is null when the context has no active EF transaction.
            var dbConnectionData = new DbConnectionData(dbContext.GetDbConnection(), dbContext.GetDbTransaction());
            await uow.UseConnectionDataAsync(dbConnectionData, connectionString, ct);
        }

        public static void UseDbContextConnection(this IUnitOfWork uow, DbContext dbContext, string connectionString)
        {
            // Same pairing as the async version: the connection the context runs on, with its
            // current underlying transaction or null.
            var dbConnectionData = new DbConnectionData(dbContext.GetDbConnection(), dbContext.GetDbTransaction());
            uow.UseConnectionData(dbConnectionData, connectionString);
        }

        public static async Task SaveChangesAsync(this IUnitOfWork uow, CancellationToken ct = default(CancellationToken))
        {
            if (uow == null)
                throw new ArgumentNullException(nameof(uow));

            if (!(uow is IEFUnitOfWork efUow))
                throw new ArgumentException(uow.GetType().FullName + " does not support accessing DbContext instances");

            // Saves only the contexts that this unit of work holds.
            await efUow.SaveChangesAsync(ct);
        }
    }
}
