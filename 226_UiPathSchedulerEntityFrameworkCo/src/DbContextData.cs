using System;
using System.Data.Common;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;

namespace UiPath.Scheduler.EntityFrameworkCore;

/// <summary>
/// DbContext wrapper
/// </summary>
public class DbContextData : IDisposable
{
    /// <summary>
    /// Captured only when a transaction is attached, so Dispose can hand the context back to
    /// whatever transaction it had before; null means it had none.
    /// </summary>
    private readonly DbTransaction? _previousTransaction;
    private readonly DbTransaction? _attachedTransaction;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="dbContext">The DbContext instance</param>
    /// <param name="ownDbContext">Value indicating whether the <see cref="DbContext"/> instance created just for this unit of work</param>
    public DbContextData(DbContext dbContext, bool ownDbContext = false)
        : this(dbContext, ownDbContext, null)
    { }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="dbContext">The DbContext instance</param>
    /// <param name="attachingTransaction">The other db command's connection in order to share the same transaction</param>
    /// <remarks>In this case, the <see cref="DbContext"/> instance is considered to be tied to the outer unit of work</remarks>
    public DbContextData(DbContext dbContext, DbTransaction attachingTransaction)
        : this(dbContext, false, attachingTransaction)
    { }

    /// <summary>
    /// All public constructors funnel here; a non-null transaction switches the shared context onto
    /// it for the lifetime of this wrapper.
    /// </summary>
    private DbContextData(DbContext dbContext, bool ownDbContext, DbTransaction? attachingTransaction)
    {
        DbContext = dbContext;
        OwnDbContext = ownDbContext;
        if (attachingTransaction != null)
        {
            // Read before UseTransaction, since afterwards the context reports the attached
            // transaction instead of its own.
            _previousTransaction = dbContext.GetDbTransaction();
            dbContext.Database.UseTransaction(_attachedTransaction = attachingTransaction);
        }
    }

    /// <summary>
    /// The DbContext instance
    /// </summary>
    public DbContext DbContext { get; private set; } /* Might be null */

    /// <summary>
    /// Value indicating whether the <see cref="DbContext"/> instance created just for this unit of work
    /// </summary>
#pragma warning disable CA1720 // Identifier contains type name
    public bool OwnDbContext { get; private set; }
#pragma warning restore CA1720 // Identifier contains type name

    /// <inheritdoc/>
    public void Dispose()
    {
        // Dispose clears DbContext at the end, so a second call returns here and does nothing.
        if (DbContext == null)
            return;

        // Restore the previous transaction before any disposal so a context borrowed from an outer
        // unit of work is returned as it was found.
        if (_attachedTransaction != null) // Connection was overwritten?
            DbContext.Database.UseTransaction(_previousTransaction); // Restore back original connection

        // Only contexts created for this wrapper are disposed; borrowed ones stay alive for their
        // owner.
        if (OwnDbContext)
            DbContext.Dispose();

        DbContext = null!;
    }
}
