/*
 * Holds a ledger provider's connection string, enabled flag and component id; InstanceId has only
 * a getter and no initializer, so nothing here assigns it.
 */
using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Config
{
    public class LedgerProviderConfig : IComponentConfig, ILedgerProviderConfiguration
    {
        public string? ConnectionString { get; set; }

        public bool Enabled { get; set; }

        public string? ComponentId { get; set; }

        public string? InstanceId { get; }
    }
}
