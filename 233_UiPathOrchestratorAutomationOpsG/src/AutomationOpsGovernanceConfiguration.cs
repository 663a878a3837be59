/*
 * Settings bound through IOptions: the governance address template with its account placeholder,
 * plus token issuer, service-to-service credentials, timeout and service bus values.
 */
using System;
using UiPath.Orchestrator.Core.Extensions;

namespace UiPath.Orchestrator.AutomationOps.Governance;

public class AutomationOpsGovernanceConfiguration
{
    public string AutomationOpsGovernanceAddressTemplate { get; set; }

    public string Authority { get; set; }

    public Uri TokenIssuerUrl => Authority.TryCreateUri();

    public string S2SClientId { get; set; }

    public string S2SClientSecret { get; set; }


    public int AutomationOpsGovernanceTimeout { get; set; }

    public bool ServiceBusEnabled { get; set; }
    public string ServiceBusTopicName { get; set; }
}
