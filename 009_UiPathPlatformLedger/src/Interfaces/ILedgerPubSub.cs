using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Interfaces
{
    /// <summary>
    /// Interface for pub sub operations
    /// </summary>
    public interface ILedgerPubSub : ILedgerComponent, ILedgerExecutor, IComponentConfig
    {
        /// <summary>
        /// A pub/sub pair holding a publisher and a subscriber.
        /// </summary>
        ILedgerPublisher Publisher { get; set; }
        ILedgerSubscriber Subscriber { get; set; }
    }
}
