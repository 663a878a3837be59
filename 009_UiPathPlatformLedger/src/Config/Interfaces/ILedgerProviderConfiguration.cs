/*
 * Provider settings, which hold only a connection string.
 */
namespace UiPath.Platform.Ledger.Config.Interfaces
{
    public interface ILedgerProviderConfiguration
    {
        string ConnectionString { get; set; }
    }
}
