/*
 * Abstract base for ledger providers: subclasses supply how UiLedger entities are added and
 * committed, while this base fixes the component identity and type and treats start and stop as
 * immediate successes. ComponentId and InstanceId both return one GUID generated per instance.
 */
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Model;

namespace UiPath.Orchestrator.DataAccess.Common.EntityFramework
{
    public abstract class BaseUiLedgerProvider :
        ILedgerProvider
    {
        protected BaseUiLedgerProvider() { }

        private readonly string _instanceId = Guid.NewGuid().ToString();

        public abstract void AddEntitiesToLedger(IEnumerable<UiLedger> entities);

        public abstract void AddEntityToLedger(UiLedger entity);

        public abstract Task<int> CommitAsync(UiLedger entity);

        public virtual bool Enabled { get; set; }

        public string ComponentId
        {
            get => _instanceId;
            // The identity comes only from the per-instance GUID, so assigning a ComponentId
            // throws.
            set => throw new NotImplementedException();
        }

        public LedgerComponentType LedgerComponentType => LedgerComponentType.Executor;

        public LedgerComponentClassType LedgerComponentClassType
        {
            get => LedgerComponentClassType.LedgerProvider;
            set => throw new NotImplementedException();
        }

        public string InstanceId => _instanceId;

        public string ConnectionString { get; set; }

        /// <summary>
        /// There is no startup work here, so this returns an already completed Success task and
        /// ignores the token.
        /// </summary>
        public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(LedgerTaskStatus.Success);
        }

        public Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken)
        {
            return Task.FromResult(LedgerTaskStatus.Success);
        }
    }
}
