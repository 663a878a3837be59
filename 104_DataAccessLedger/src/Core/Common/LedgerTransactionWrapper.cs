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
        /// Commit happens on Dispose even when the using block exited through an exception.
        /// </summary>
        public void Dispose()
        {
            if (_ownTrans)
            {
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
