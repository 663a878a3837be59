/*
 * Wraps a DbContext with a flag for whether disposing the wrapper also disposes the context. A
 * context passed in without ownership is left for its caller to dispose.
 */
using System;
using System.Data.Entity;

namespace UiPath.Scheduler.EntityFramework.Transactions
{
    public class DbContextData : IDisposable
    {
        public DbContextData(DbContext dbContext, bool ownDbContext = false)
        {
            DbContext = dbContext;
            OwnDbContext = ownDbContext;
        }

        public DbContext DbContext { get; private set; }
        public bool OwnDbContext { get; private set; }

        public void Dispose()
        {
            if (DbContext != null && OwnDbContext)
            {
                DbContext.Dispose();
            }
            // The reference is cleared even when the context is not owned, so a second Dispose
            // call does nothing.
            DbContext = null;
        }
    }
}
