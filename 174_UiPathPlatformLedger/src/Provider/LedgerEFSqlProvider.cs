/*
 * Stages ledger entities on an injected database context and saves them, with Enabled gating every
 * write. SetDBContext must be called before any add or commit while Enabled, because the context
 * is dereferenced without a check. Start and stop do no work and report success.
 */
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Model;
using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Provider;

public class LedgerEFSqlProvider: ILedgerProvider
{
    private ILedgerDBContext? _context;

    public string ComponentId { set; get; }
    public string InstanceId { get; }
    public string ConnectionString { get; set; }
    public bool Enabled { get; set; }
    
    public void SetDBContext(ILedgerDBContext c)
    {
        _context = c;
    }
    
    public void AddEntityToLedger(UiLedger entity)
    {
        // When disabled the entity is silently dropped, and the context is not touched.
        if(Enabled)
            _context!.LedgerEntities.Add(entity);
    }

    public void AddEntitiesToLedger(IEnumerable<UiLedger> entities)
    {
        if(Enabled)
            _context!.LedgerEntities.AddRange(entities);
    }
    
    public Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken)
    {
        return Task.FromResult(LedgerTaskStatus.Success);
    }

    public Task<LedgerTaskStatus> StopAsync(
        CancellationToken cancellationToken = new CancellationToken())
    {
        return Task.FromResult(LedgerTaskStatus.Success);
    }
    
    public async Task<int> CommitAsync(UiLedger entity)
    {
        if (Enabled)
        {
            AddEntityToLedger(entity);
            // The context must be the concrete LedgerDBContext or the cast throws;
            // SaveChangesAsync also writes anything staged earlier, so the count can exceed one.
            return await ((LedgerDBContext)_context!).SaveChangesAsync();
        }

        // Zero signals that nothing was written because the provider is disabled.
        return 0;
    }

}
