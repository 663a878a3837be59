/*
 * Publisher settings: a connection string, whether to open a new connection, and whether
 * publishing waits or fires and forgets.
 */
using UiPath.Platform.Ledger.Common;

namespace UiPath.Platform.Ledger.Config.Interfaces
{
    public interface ILedgerPublisherConfiguration
    {
        string ConnectionString { get; set; }

        bool EstablishNewConnection { get; set; }

        LedgerPublisherReliability LedgerPublisherReliability { get; set; }
    }
}
