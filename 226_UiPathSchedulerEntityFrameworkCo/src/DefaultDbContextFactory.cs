/*
 * Builds a SQL Server DbContext of the requested type over the unit of work's existing connection,
 * so the context doesn't open its own.
 */
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFrameworkCore;

/// <summary>
/// Default IDbContextFactory implementation for SQL Server
/// </summary>
public class DefaultDbContextFactory : IDbContextFactory
{
    /// <inheritdoc />
    public TDbContext CreateNewDbContext<TDbContext>(DbConnectionData dbConnectionData)
        where TDbContext : DbContext
    {
        var optionsBuilder = new DbContextOptionsBuilder<TDbContext>().UseSqlServer(dbConnectionData.Connection);
        var options = optionsBuilder.Options;
        // TDbContext needs a public constructor that takes the options, or Activator throws
        // MissingMethodException.
        return (TDbContext)Activator.CreateInstance(typeof(TDbContext), options)!;
    }
}
