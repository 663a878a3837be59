/*
 * Cleaner settings: a connection string, whether to open a new connection, and a context string.
 */
namespace UiPath.Platform.Ledger.Config.Interfaces
{
    public interface ILedgerCleanerConfiguration
    {
        string ConnectionString { get; set; }
        bool EstablishNewConnection { get; set; }
        string Context { get; set; }
    }
}
