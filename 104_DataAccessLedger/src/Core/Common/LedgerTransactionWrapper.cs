namespace DataAccess.Ledger.Core.Common
{
    using System;
    using Microsoft.EntityFrameworkCore;
    /// <summary>
    /// The transaction is committed or rolled back only if this wrapper began it. An outer
    /// transaction is left to its owner.
    /// </summary>
    public class LedgerTransactionWrapper : IDisposable
    {
        DbContext _context;
        bool _ownTrans;
        bool _completed;
        public LedgerTransactionWrapper(DbContext context)
        {
            this._context = context;
            if (context.Database.CurrentTransaction == null)
            {
                _ownTrans = true;
                context.Database.BeginTransaction();
            }
            else
            {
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
        /// Commit happens on Dispose only after Complete; a using block that exited through an
        /// exception has the transaction rolled back.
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
                try
                {
                    _context.Database.CurrentTransaction.Commit();
                }
                catch (System.Data.SqlClient.SqlException)
                {
                    _context.Database.CurrentTransaction.Rollback();
                    throw;
                }
            }
        }
    }
}
