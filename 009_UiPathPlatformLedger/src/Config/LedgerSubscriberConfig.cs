/*
 * Holds the settings for one subscriber: connection string, delivery type, reliability, context
 * and topic list, plus feature flags that are all false unless configured.
 */
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Config;

public class LedgerSubscriberConfig : ILedgerSubscriberConfiguration, IComponentConfig
{
    public bool Enabled { get; set; } = false;
    public bool EnabledDeadLetterQueue { get; set; } = false;
    public string ComponentId { get; set; }
    /// <summary>
    /// Getter-only with no initializer, so it is null on every instance of this class and its
    /// subclasses.
    /// </summary>
    public string InstanceId { get; }
    public string ConnectionString { get; set; }

    public bool EstablishNewConnection { get; set; }

    public LedgerSubscriberDeliveryType LedgerSubscriberDeliveryType { get; set; }

    public LedgerSubscriberReliability LedgerSubscriberReliability { get; set; }

    public string Context { get; set; }

    public bool UseEventNameAsTopicName { get; set; } = false;

    /// <summary>
    /// Left null unless set; nothing here gives it an empty default.
    /// </summary>
    public IEnumerable<string> Topics { get; set; }
}
