/*
 * A startable, configurable ledger component whose connection properties repeat those of
 * ILedgerCleanerConfiguration.
 */
using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Interfaces
{
    public interface ILedgerCleaner : ILedgerComponent, ILedgerExecutor, IComponentConfig
    {
        string ConnectionString { get; set; }
        bool EstablishNewConnection { get; set; }
        string Context { get; set; }
    }
}
