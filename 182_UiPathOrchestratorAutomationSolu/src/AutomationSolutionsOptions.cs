/*
 * Settings for the Automation Solutions service: its URL and timeout, and the authority, token
 * issuer and client credentials for service-to-service calls.
 */
using System;

namespace UiPath.Orchestrator.AutomationSolutions;

public class AutomationSolutionsOptions
{
    public string ServiceUrl { get; set; }

    public int TimeoutSeconds { get; set; }

    public string Authority { get; set; }

    public Uri TokenIssuerUrl { get; set; }

    public string S2SClientId { get; set; }

    public string S2SClientSecret { get; set; }
}
