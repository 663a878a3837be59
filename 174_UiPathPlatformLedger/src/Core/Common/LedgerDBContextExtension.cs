/*
 * Wraps an EF Core DbContext's save so that, when the ledger factory reports itself enabled,
 * changes to ILedgerEntity objects become UiLedger records, are handed to a provider, are saved in
 * one transaction and are then published. The host context calls SetContext, sets ProviderId and
 * PublisherId, and routes its OnModelCreating, OnConfiguring and SaveChangesAsync through this
 * class. OnConfiguring creates the provider and publisher that the save path later reads from
 * fields. The context, provider and publisher are held in fields shared by every call on one
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Model;
using UiPath.Platform.Ledger.Provider;
using Microsoft.EntityFrameworkCore;

namespace UiPath.Platform.Ledger.Core.Common
{
    public class LedgerDBContextExtension
    {
        private readonly LedgerFactory _ledger;
        private LedgerEFSqlProvider _ledgerProvider;
        private DbContext _context;
        private ILedgerPublisher _ledgerPublisher;

        public LedgerDBContextExtension(LedgerFactory ledgerFactory)
        {
            _ledger = ledgerFactory;
        }

        public string ProviderId { get; set; }

        public string PublisherId { get; set; }

        public void SetContext(DbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The caller passes its own base save as a delegate; when the ledger is disabled that
        /// delegate runs once and its count is returned unchanged.
        /// </summary>
        public async Task<int> SaveChangesAsync(
            Func<CancellationToken, Task<int>> saveChanges,
            CancellationToken cancellationToken = default)
        {
            if (_ledger.IsEnabled())
            {
                return await SaveLedgerChangesAsync(saveChanges, cancellationToken);
            }

            return await saveChanges(cancellationToken);
        }

        /// <summary>
        /// Ledger tables are added to every model, enabled or not, before the caller's own
        /// configuration runs, so that callback can adjust them.
        /// </summary>
        public void OnModelCreating(ModelBuilder modelBuilder, Action<ModelBuilder> onModelCreating = null)
        {
            modelBuilder.AddLedgerModel();

            if (onModelCreating != null)
            {
                onModelCreating(modelBuilder);
            }
        }

        /// <summary>
        /// SetContext, ProviderId and PublisherId must be set before this runs, because the
        /// provider is bound to the stored context here; when the ledger is disabled nothing is
        /// created and onConfiguring is not invoked.
        /// </summary>
        public void OnConfiguring(DbContextOptionsBuilder optionsBuilder, Action<DbContextOptionsBuilder> onConfiguring = null)
        {
            if (_ledger.IsEnabled())
            {
                // The as cast gives null for any other provider type; every later provider call is
                // null-conditional, so ledger records are then skipped while saves still run.
                _ledgerProvider = _ledger.GetNewLedgerProvider(ProviderId) as LedgerEFSqlProvider;
                if (PublisherId != null)
                {
                    _ledgerPublisher = _ledger.GetNewLedgerPublisher(PublisherId);
                    if (_ledgerPublisher != null && _ledgerPublisher.Enabled)
                    {
                        // The returned task is not awaited, so configuration goes on while the
                        // publisher starts.
                        _ledgerPublisher.StartAsync(CancellationToken.None);
                    }
                }

                // When a provider exists, the cast throws InvalidCastException if the context does
                // not implement ILedgerDBContext.
                _ledgerProvider?.SetDBContext((ILedgerDBContext)_context);
                if (onConfiguring != null)
                {
                    onConfiguring(optionsBuilder);
                }
            }
        }

        private async Task<int> SaveLedgerChangesAsync(
            Func<CancellationToken, Task<int>> saveChanges,
            CancellationToken cancellationToken = default)
        {
            // Both lists are built with ToList before any save, because a save marks modified
            // entries Unchanged and detaches deleted ones, losing the states read here.
            var changedEntityEntries = _context.ChangeTracker.Entries()
                .Where(e => e.Entity is ILedgerEntity && (e.State == EntityState.Modified || e.State == EntityState.Deleted))
                .ToList();

            var addedEntities = _context.ChangeTracker.Entries()
                .Where(e => e.State == EntityState.Added
                            && e.Entity is ILedgerEntity)
                .ToList();

            IEnumerable<UiLedger> modifiedLedgerEntities = null;
            IEnumerable<UiLedger> addedLedgerEntities = null;

            if (changedEntityEntries.Any())
            {
                modifiedLedgerEntities = changedEntityEntries
                                     .Where(x => x.Entity is ILedgerEntity)
                                     .Select(x =>
                                     {
                                         var ledgerEntity = x.Entity as ILedgerEntity;
                                         // Only Modified or Deleted entries reach this point, so
                                         // anything not Deleted is recorded as Modified.
                                         var state = x.State == EntityState.Deleted ? LedgerState.Deleted : LedgerState.Modified;

                                         return ledgerEntity.ToUiLedger(new LedgerEntryData { State = state });
                                     })
                                     .ToList();

                _ledgerProvider?.AddEntitiesToLedger(modifiedLedgerEntities);
            }

            int retValue = 0;

            // Disabling explicitly commit operation for the inner dbcontext object. A transaction spanning multiple context objects
            // will be started in other scopes created by the application
            using (var ledgerTransaction = new LedgerTransactionWrapper(_context))
            {
                // This first save's count is what the method returns; the second save's count is
                // discarded.
                retValue = await saveChanges(cancellationToken);

                if (addedEntities.Any())
                {
                    // Added entries are converted only after the first save, so values EF writes
                    // back on insert, such as identity keys, are already on the entities.
                    addedLedgerEntities = addedEntities
                                       .Where(x => x.Entity is ILedgerEntity)
                                       .Select(x => (x.Entity as ILedgerEntity).ToUiLedger(new LedgerEntryData { State = LedgerState.Added, TenantId = 0 }))
                                       .ToList();
                    _ledgerProvider?.AddEntitiesToLedger(addedLedgerEntities);
                }

                // A second save persists whatever was added to the context after the first, within
                // the same transaction.
                await saveChanges(cancellationToken);
                // Complete is reached only if both saves succeed; otherwise disposal rolls back a
                // transaction the wrapper began itself.
                ledgerTransaction.Complete();
            }

            // Publishing starts only after the wrapper is disposed, so it is never reached when a
            // save throws; a list left null publishes nothing.
            await Task.WhenAll(
                PublishLedgerEventsAsync(addedLedgerEntities),
                PublishLedgerEventsAsync(modifiedLedgerEntities));

            return retValue;
        }

        private async Task PublishLedgerEventsAsync(IEnumerable<UiLedger> entities)
        {
            if (_ledgerPublisher != null && entities != null)
            {
                await Task.WhenAll(
                    entities.Select(e => PublishAsync(e)));
            }
        }

        private async Task<LedgerTaskStatus> PublishAsync(UiLedger entity)
        {
            // With ExactlyOnce the publisher's status is awaited and returned; any other
            // reliability returns Success without waiting for or seeing the publish result.
            if (_ledgerPublisher.LedgerPublisherReliability == LedgerPublisherReliability.ExactlyOnce)
            {
                // Message publish can block the response back to the caller
                return await _ledgerPublisher.PublishAsync(new LedgerMessage { Entity = entity });
            }
            else
            {
                // Fire and forget
                Task.Run(() =>
                {
                    return _ledgerPublisher.PublishAsync(new LedgerMessage { Entity = entity });
                });
            }

            return LedgerTaskStatus.Success;
        }
    }
}
