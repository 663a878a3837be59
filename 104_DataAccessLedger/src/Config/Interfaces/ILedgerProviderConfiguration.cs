/*
 * Provider settings: just a settable connection string.
 */
namespace DataAccess.Ledger.Config.Interfaces
{
    public interface ILedgerProviderConfiguration
    {
        string ConnectionString { get; set; }
    }
}
