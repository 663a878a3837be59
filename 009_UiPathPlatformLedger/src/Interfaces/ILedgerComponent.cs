namespace UiPath.Platform.Ledger.Interfaces
{
    /// <summary>
    /// Marks the ledger's building blocks (publishers, subscribers, providers, cleaners, pub/sub).
    /// </summary>
    public interface ILedgerComponent
    {
    }
}
