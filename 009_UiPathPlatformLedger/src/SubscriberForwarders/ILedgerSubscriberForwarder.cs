using UiPath.Platform.Ledger.Interfaces;

namespace UiPath.Platform.Ledger.SubscriberForwarders;

/// <summary>
/// A subscriber that forwards ledger messages to another system; hosts start and stop it.
/// </summary>
public interface ILedgerSubscriberForwarder : ILedgerExecutor
{
}
