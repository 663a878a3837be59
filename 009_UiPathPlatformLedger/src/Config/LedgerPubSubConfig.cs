/*
 * Pairs a subscriber and a publisher configuration under one component id and enabled flag;
 * InstanceId has only a getter and nothing here assigns it.
 */
using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Config
{
    public class LedgerPubSubConfig : IComponentConfig
    {
        public LedgerSubscriberConfig? Subscriber { get; set; }

        public LedgerPublisherConfig? Publisher { get; set; }

        public bool Enabled { get; set; }

        public string? ComponentId { get; set; }

        public string? InstanceId { get; }        
    }
}
