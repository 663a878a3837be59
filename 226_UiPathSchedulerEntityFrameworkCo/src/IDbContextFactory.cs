/*
 * Builds a new DbContext of the caller's chosen type from connection data.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFrameworkCore
{
    public interface IDbContextFactory
    {
        TDbContext CreateNewDbContext<TDbContext>(DbConnectionData dbConnectionData)
            where TDbContext : DbContext;
    }
}
