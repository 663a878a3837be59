/*
 * Subscriber settings, all settable: connection string, connection reuse, delivery order,
 * acknowledgement mode and a context string.
 */
using DataAccess.Ledger.Common;

namespace DataAccess.Ledger.Config.Interfaces
{
    public interface ILedgerSubscriberConfiguration
    {
        string ConnectionString { get; set; }
        /// <summary>
        /// reuse connection or establish new connection
        /// </summary>
        bool EstablishNewConnection { get; set; }
        LedgerSubscriberDeliveryType LedgerSubscriberDeliveryType { get; set; }
        LedgerSubscriberReliability LedgerSubscriberReliability { get; set; }
        string Context { get; set; }
    }
}
