/*
 * Wraps a DbContext for a unit of work, recording whether the wrapper owns it and, when a
 * transaction is attached, which transaction the context used before. Dispose undoes the attach,
 * disposes the context only if it is owned, and then turns later calls into no-ops.
 */
using System;
using System.Data.Common;
using System.Data.Entity;


namespace UiPath.Scheduler.EntityFramework
{
    public class DbContextData : IDisposable
    {
        private readonly DbTransaction _previousTransaction;
        private readonly DbTransaction _attachedTransaction;

        public DbContextData(DbContext dbContext, bool ownDbContext = false)
            : this(dbContext, ownDbContext, null)
        {
        }

        public DbContextData(DbContext dbContext, DbTransaction attachingTransaction)
            : this(dbContext, false, attachingTransaction)
        {
        }

        private DbContextData(DbContext dbContext, bool ownDbContext, DbTransaction attachingTransaction)
        {
            DbContext = dbContext;
            OwnDbContext = ownDbContext;

            if (attachingTransaction != null)
            {
                // Saved before the switch on the next line, so Dispose can put the context back on
                // its previous transaction, which may be null.
                _previousTransaction = dbContext.GetDbTransaction();
                dbContext.Database.UseTransaction(_attachedTransaction = attachingTransaction);
            }
        }

        public DbContext DbContext { get; private set; }
        public bool OwnDbContext { get; private set; }

        public void Dispose()
        {
            // DbContext is cleared at the end of Dispose, so a second Dispose returns here.
            if (DbContext == null)
                return;

            if (_attachedTransaction != null)
            {
                // A null previous transaction detaches the context from any transaction again.
                DbContext.Database.UseTransaction(_previousTransaction);
            }
            // Borrowed contexts, for example ones shared from an outer unit of work, are left open
            // for their owner.
            if (OwnDbContext)
                DbContext.Dispose();

            DbContext = null;
        }
    }
}
