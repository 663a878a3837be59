/*
 * Reads the connection an Entity Framework context runs on and the ADO.NET transaction under its
 * current EF transaction, returning null when none is active.
 */
using System.Data.Common;
using System.Data.Entity;
using System.Data.SqlClient;


namespace UiPath.Scheduler.EntityFramework
{
    public static class DbContextExtensions
    {
        public static DbConnection GetDbConnection(this DbContext dbContext)
        {
            return dbContext.Database.Connection;
        }

        public static DbTransaction GetDbTransaction(this DbContext dbContext)
        {
            return dbContext.Database.CurrentTransaction?.UnderlyingTransaction;
        }
    }
}
