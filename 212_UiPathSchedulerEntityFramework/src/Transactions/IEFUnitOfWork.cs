using System.Data.Entity;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFramework.Transactions
{
    /// <summary>
    /// Hands out contexts per connection string and saves their pending changes as one unit.
    /// </summary>
    public interface IEFUnitOfWork : IUnitOfWork
    {
        Task<TDbContext> GetDbContextAsync<TDbContext>(string connectionString, CancellationToken ct = default(CancellationToken))
            where TDbContext : DbContext;

        TDbContext GetDbContext<TDbContext>(string connectionString)
            where TDbContext : DbContext;

        Task SaveChangesAsync(CancellationToken ct = default(CancellationToken));
    }
}
