using Microsoft.EntityFrameworkCore;
using Microsoft.Data.SqlClient;
using System;

namespace UiPath.Platform.Ledger.Core.Common
{
    /// <summary>
    /// Opens a transaction only when none is active, and commits only a transaction it opened.
    /// </summary>
    public class LedgerTransactionWrapper : IDisposable
    {
        private DbContext _context;
        private bool _ownTrans;
        private bool _completed;

        public LedgerTransactionWrapper(DbContext context)
        {
            _context = context;
            if (context.Database.CurrentTransaction == null)
            {
                _ownTrans = true;
                context.Database.BeginTransaction();
            }
            else
            {
                // An outer transaction is left for its owner to commit or roll back.
                _ownTrans = false;
            }
        }

        /// <summary>
        /// Called at the end of the using block, so that Dispose commits the work.
        /// </summary>
        public void Complete()
        {
            _completed = true;
        }

        /// <summary>
        /// Commits only after Complete; a using block that exited through an exception has the
        /// transaction rolled back.
        /// </summary>
        public void Dispose()
        {
            if (_ownTrans)
            {
                if (!_completed)
                {
                    // Disposing the uncommitted transaction rolls it back.
                    _context.Database.CurrentTransaction.Dispose();
                    return;
                }

                // Note that this is a unique example for MS Sql Server where transaction should be commited or rolled back    
                try
                {
                    // Only a SqlException leads to rollback; it is rethrown after the rollback, and
                    // other exceptions escape from Dispose as they are.
                    _context.Database.CurrentTransaction.Commit();
                }
                catch (SqlException)
                {
                    _context.Database.CurrentTransaction.Rollback();
                    throw;
                }
            }
        }
    }
}
