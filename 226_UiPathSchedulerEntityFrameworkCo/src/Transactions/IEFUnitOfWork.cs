/*
 * Adds EF Core access to the core unit of work. Callers get a DbContext of a given type for a
 * connection string, either sync or async, and save its pending changes through SaveChangesAsync.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFrameworkCore.Transactions
{
    public interface IEFUnitOfWork : IUnitOfWork
    {
        Task<TDbContext> GetDbContextAsync<TDbContext>(string connectionString, CancellationToken ct = default)
            where TDbContext : DbContext;

        TDbContext GetDbContext<TDbContext>(string connectionString)
            where TDbContext : DbContext;

        Task SaveChangesAsync(CancellationToken ct = default);
    }
}
