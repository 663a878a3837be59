using UiPath.Platform.Ledger.Common;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Core;

/// <summary>
/// Turns a ledger message into the bytes a forwarder publishes.
/// </summary>
public interface ILedgerMessageSerializer
{
    ReadOnlyMemory<byte> ToByteData(LedgerMessage ledgerMessage);
}
