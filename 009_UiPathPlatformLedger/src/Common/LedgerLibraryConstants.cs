/*
 * Holds the string keys used for ledger telemetry. MetricNames name the reported values: cleaner
 * counts, subscriber read and ack counts, the in-order ack id and dead-letter counts.
 * MetricDimensionNames name the properties attached to them, such as the cleaner's first and last
 * ledger ids and the subscriber and instance ids.
 */
namespace UiPath.Platform.Ledger.Common
{
    public static class LedgerLibraryConstants
    {
        public static class MetricNames
        {
            public const string LedgerCleanerCount = "Ledger.Cleaner.CleanedMessageCount";
            public const string LedgerSubscriberReadCount = "Ledger.Subscriber.ReadCount";
            public const string LedgerSubscriberAnyOrderAckCount = "Ledger.Subscriber.AnyOrderAckCount";
            public const string LedgerSubscriberInOrderAckId = "Ledger.Subscriber.InOrderAckId";
            public const string LedgerDeadLetterCount = "Ledger.DeadLetter.Count";
        }

        public static class MetricDimensionNames
        {
            public const string LedgerCleanerFirstLedgerId = "Ledger.Cleaner.FirstLedgerId";
            public const string LedgerCleanerLastLedgerId = "Ledger.Cleaner.LastLedgerId";
            public const string LedgerSubscriberId = "Ledger.Subscriber.SubscriberId";
            public const string LedgerSubscriberInstanceId = "Ledger.Subscriber.SubscriberInstanceId";
            public const string LedgerLastMessageProcessed = "Ledger.Subscriber.LastProcesssedId";
        }
    }
}
