/*
 * Pairs a subscriber config with a provider config under one component id and an Enabled flag that
 * starts as false; the getter-only InstanceId is never assigned, so it stays null.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config.Interfaces;

namespace UiPath.Platform.Ledger.Config;

public class LedgerSubProvConfig : IComponentConfig
{
    public LedgerSubscriberConfig Subscriber { get; set; }
    public LedgerProviderConfig Provider { get; set; }

    public bool Enabled { get; set; } = false;

    public string ComponentId { get; set; }

    public string InstanceId { get; }
}
