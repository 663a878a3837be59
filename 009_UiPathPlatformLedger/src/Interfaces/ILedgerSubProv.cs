using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Interfaces;

/// <summary>
/// Component that is capable of subscribing and retrieving messages from a specific topic and pushing new messages.
/// </summary>
public interface ILedgerSubProv : ILedgerComponent, ILedgerExecutor, IComponentConfig
{
    /// <summary>
    /// Nullable and settable, so either side may be absent or assigned after construction.
    /// </summary>
    ILedgerProvider? Provider { get; set; }
    
    /// <summary>
    /// May be null; check before subscribing through this component.
    /// </summary>
    ILedgerSubscriber? Subscriber { get; set; }
}
