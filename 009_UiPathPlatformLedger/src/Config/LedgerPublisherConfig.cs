/*
 * Carries a ledger publisher's settings: enabled flag, component id, connection string, whether to
 * open a new connection, and the reliability mode. InstanceId has only a getter and no
 * initializer, so nothing here assigns it.
 */
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Config
{
    public class LedgerPublisherConfig : IComponentConfig, ILedgerPublisherConfiguration
    {
        public bool Enabled { get; set; }
        public string? ComponentId { get; set; }

        public string? InstanceId { get; }

        public string? ConnectionString { get; set; }
        public bool EstablishNewConnection { get; set; }

        public LedgerPublisherReliability LedgerPublisherReliability { get; set; }
    }
}
