using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.EntityFramework;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.DataAccess.Common.EntityFramework;
using UiPath.Orchestrator.DataContracts;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Model;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework.Ledger
{
    /// <summary>
    /// Writes the published events to the ledger table of the orchestrator's database, in the unit
    /// of work of the change that raised them; the ledger's subscribers read them from there.
    /// </summary>
    public class EventsLedgerProvider : BaseUiLedgerProvider, IEventsLedgerProvider, ITransientDependency
    {
        private readonly IDbContextProvider<UiPathDbContext> _dbContextProvider;

        public EventsLedgerProvider(IDbContextProvider<UiPathDbContext> dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
            Enabled = true;
        }

        [UnitOfWork]
        public virtual Task AddEventToLedgerAsync(LedgerBaseEvent ledgerEvent)
        {
            AddEntityToLedger(new UiLedger
            {
                EntityId = ledgerEvent.EventId,
                EntityName = ledgerEvent.Type,
                EventName = ledgerEvent.Type,
                CustomData = LedgerConvert.Serialize(ledgerEvent),
                State = LedgerState.Unknown,
                CreationTime = DateTime.UtcNow,
                TenantId = ledgerEvent.TenantId,
            });
            return Task.CompletedTask;
        }

        public override void AddEntityToLedger(UiLedger entity) => _dbContextProvider.GetDbContext().Ledger.Add(entity);

        public override void AddEntitiesToLedger(IEnumerable<UiLedger> entities) => _dbContextProvider.GetDbContext().Ledger.AddRange(entities);

        public override Task<int> CommitAsync(UiLedger entity)
        {
            AddEntityToLedger(entity);
            return _dbContextProvider.GetDbContext().SaveChangesAsync();
        }
    }
}
