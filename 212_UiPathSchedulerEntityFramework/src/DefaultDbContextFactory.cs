/*
 * Builds a context through its constructor taking a DbConnection and a bool, passing false so the
 * context does not own the connection it is handed.
 */
using System;
using System.Data.Entity;
using System.Data.SqlClient;
using UiPath.Scheduler.Core.Transactions;

namespace UiPath.Scheduler.EntityFramework
{
    public class DefaultDbContextFactory : IDbContextFactory
    {
        public TDbContext CreateNewDbContext<TDbContext>(DbConnectionData dbConnectionData)
            where TDbContext : DbContext
        {
            return (TDbContext)Activator.CreateInstance(typeof(TDbContext), dbConnectionData.Connection, false);

        }
    }
}
