using DataAccess.Ledger.Common;

namespace DataAccess.Ledger.Config.Interfaces
{
    /// <summary>
    /// Settings for a publishing component.
    /// </summary>
    public interface ILedgerPublisherConfiguration
    {
        string ConnectionString { get; set; }
        /// <summary>
        /// reuse connection or establish new connection
        /// </summary>
        bool EstablishNewConnection { get; set; }
        LedgerPublisherReliability LedgerPublisherReliability { get; set; }
    }
}
