using System.Data.Entity;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFramework
{
    /// <summary>
    /// Creates a new context of the requested type over the given connection data.
    /// </summary>
    public interface IDbContextFactory
    {
        TDbContext CreateNewDbContext<TDbContext>(DbConnectionData dbConnectionData)
            where TDbContext : DbContext;
    }
}
