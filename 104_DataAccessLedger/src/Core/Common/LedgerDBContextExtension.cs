/*
 * Adds ledger recording to a DbContext's saves: tracked entities implementing ILedgerEntity are
 * copied into UiLedger rows and may then be published. The owning context sets ProviderId and
 * PublisherId and calls SetContext; OnConfiguring then gets a provider and a publisher from the
 * factory, but only while the factory reports itself enabled. Each save checks the same flag: when
 * disabled, the context's own save runs once, and when enabled, SaveLedgerChanges snapshots the
 * change tracker, records updates and deletes, saves inside a transaction, records creations,
 * saves again, and publishes after the transaction ends.
 */
namespace DataAccess.Ledger.Core.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.ChangeTracking;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Metadata;
    using DataAccess.Ledger.Common;
    using DataAccess.Ledger.Interfaces;
    using DataAccess.Ledger.Model;
    using DataAccess.Ledger.Provider;
    public class LedgerDBContextExtension
    {
        private readonly LedgerFactory _ledger;
        /// <summary>
        /// Stays null when the ledger is disabled or the factory returns a provider of another
        /// type; every use is null-conditional, so no ledger rows are added then.
        /// </summary>
        private LedgerEFSqlProvider _ledgerProvider;
        private ILedgerPublisher _ledgerPublisher;
        /// <summary>
        /// Set by SetContext; SaveLedgerChanges reads its change tracker, so SetContext must be
        /// called before any save.
        /// </summary>
        private DbContext _context;
        public string ProviderId { get; set; }
        public string PublisherId { get; set; }
        public LedgerDBContextExtension(LedgerFactory ledgerFactory)
        {
            this._ledger = ledgerFactory;
        }
        public void SetContext(DbContext context)
        {
            _context = context;
        }

        public async Task<int> SaveChangesAsync(Func<CancellationToken, Task<int>> saveChanges, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (this._ledger.IsEnabled())
            {
                return await SaveLedgerChanges(saveChanges, cancellationToken);
            }
            return await saveChanges.Invoke(cancellationToken);
        }
        public void OnModelCreating(ModelBuilder modelBuilder, Action<ModelBuilder> onModelCreating = null)
        {
            // The ledger model is added whether or not the ledger is enabled, so the ledger tables
            // are always part of the schema.
            LedgerModelBuilder.BuildLedgerModel(modelBuilder);
            onModelCreating?.Invoke(modelBuilder);
        }
        public void OnConfiguring(DbContextOptionsBuilder optionsBuilder, Action<DbContextOptionsBuilder> onConfiguring = null)
        {
            // When disabled, neither the provider nor the publisher is created, and the context's
            // base OnConfiguring callback is not run.
            if (this._ledger.IsEnabled())
            {
                this._ledgerProvider = this._ledger.GetNewLedgerProvider(ProviderId) as LedgerEFSqlProvider;

                if (PublisherId != null)
                {
                    this._ledgerPublisher = this._ledger.GetNewLedgerPublisher(PublisherId);
                    if (this._ledgerPublisher != null && this._ledgerPublisher.Enabled)
                    {
                        // The start task is not awaited, so configuration continues without
                        // waiting for the publisher to start.
                        this._ledgerPublisher.StartAsync(CancellationToken.None);
                    }
                }
                // The provider receives the same context, cast to ILedgerDBContext; the cast gives
                // null if the context does not implement it.
                this._ledgerProvider?.SetDBContext(_context as ILedgerDBContext);
                onConfiguring?.Invoke(optionsBuilder);
            }
        }

        private async Task<int> SaveLedgerChanges(Func<CancellationToken, Task<int>> saveChanges, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Entries are captured before saving because, after a save, EF resets their state to
            // Unchanged and detaches deleted entities, which would hide what changed.
            var modifiedEntities = _context.ChangeTracker.Entries().Where(e => e.Entity is ILedgerEntity && (e.State == EntityState.Modified || e.State == EntityState.Deleted)).ToList();
            var addedEntities = _context.ChangeTracker.Entries().Where(e => e.State == EntityState.Added && e.Entity is ILedgerEntity).ToList();

            IEnumerable<UiLedger> modifiedLedgerEntities = null;
            IEnumerable<UiLedger> addedLedgerEntities = null;

            if (modifiedEntities.Any())
            {
                // Built before the save, so the serialized data reflects the pending values; a
                // Deleted entry becomes LedgerState.Delete and a Modified one becomes
                // LedgerState.Update.
                modifiedLedgerEntities = modifiedEntities.Select((x) => new UiLedger()
                {
                    EntityId = (x.Entity as ILedgerEntity).GetEntityId(),
                    CustomData = (x.Entity as ILedgerEntity).SerializeEntityToLedger(),
                    EntityName = (x.Entity as ILedgerEntity).GetEntityName(),
                    CreationTime = System.DateTime.UtcNow,
                    State = x.State == EntityState.Deleted ? LedgerState.Delete : LedgerState.Update
                }).ToList();
                this._ledgerProvider?.AddEntitiesToLedger(modifiedLedgerEntities);
            }
            int ret = 0;
            // The wrapper starts a transaction only if none is active, and it commits when
            // disposed only after Complete has been called.
            using (LedgerTransactionWrapper tw = new LedgerTransactionWrapper(this._context))
            {
                // Only this first save's count is returned; for example, saving 3 changed entities
                // returns 3 even though ledger rows are written afterwards.
                ret = await saveChanges.Invoke(cancellationToken);
                if (addedEntities.Any())
                {
                    // Created entities are converted only after the first save, so values the
                    // database assigned during that save are visible to GetEntityId.
                    addedLedgerEntities = addedEntities.Select((x) => new UiLedger()
                    {
                        EntityId = (x.Entity as ILedgerEntity).GetEntityId(),
                        CustomData = (x.Entity as ILedgerEntity).SerializeEntityToLedger(),
                        EntityName = (x.Entity as ILedgerEntity).GetEntityName(),
                        CreationTime = System.DateTime.UtcNow,
                        State = LedgerState.Create,
                        TenantId = 0
                    }).ToList();
                    this._ledgerProvider?.AddEntitiesToLedger(addedLedgerEntities);
                }
                // This second save writes the create ledger rows inside the same transaction; its
                // count is discarded.
                await saveChanges.Invoke(cancellationToken);
                tw.Complete();
            }
            // Publishing starts after the using block has disposed the wrapper, which commits when
            // it owns the transaction; lists left null are ignored.
            await Task.WhenAll(PublishLedgerEvents(addedLedgerEntities), PublishLedgerEvents(modifiedLedgerEntities));
            return ret;
        }

        private async Task PublishLedgerEvents(IEnumerable<UiLedger> entities)
        {
            // Entity lists are null when no entities of that kind changed.
            if (this._ledgerPublisher == null || entities == null)
                return;

            await Task.WhenAll(entities.Select((e) =>
            {
                return PublishAsync(e);
            }));
        }
        private async Task<LedgerTaskStatus> PublishAsync(UiLedger entity)
        {
            // With Wait reliability, the publisher's result is awaited and returned; otherwise the
            // publish task is not awaited and Success is returned immediately, whatever happens
            // afterwards.
            if (this._ledgerPublisher.LedgerPublisherReliability == LedgerPublisherReliability.Wait)
            {
                return await this._ledgerPublisher.PublishAsync(new LedgerMessage()
                {
                    Entity = entity
                });
            }
            else
            {
                this._ledgerPublisher.PublishAsync(new LedgerMessage()
                {
                    Entity = entity
                });
                return LedgerTaskStatus.Success;
            }
        }
    }
}
