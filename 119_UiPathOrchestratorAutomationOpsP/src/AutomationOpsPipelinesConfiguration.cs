/*
 * Holds settings for the pipelines client: the address template with its account placeholder, the
 * token authority, service-to-service credentials and a timeout.
 */
using System;
using Abp.Dependency;

namespace UiPath.Orchestrator.AutomationOps.Pipelines;

using UiPath.Orchestrator.Core.Extensions;

public class AutomationOpsPipelinesConfiguration
{
    public string AutomationOpsPipelinesAddressTemplate { get; set; }
    public string Authority { get; set; }
    /// <summary>
    /// Derived on every read from Authority.
    /// </summary>
    public Uri TokenIssuerUrl => Authority.TryCreateUri();
    public string S2SClientId { get; set; }
    public string S2SClientSecret { get; set; }
    public int AutomationOpsPipelinesTimeout { get; set; }
}
