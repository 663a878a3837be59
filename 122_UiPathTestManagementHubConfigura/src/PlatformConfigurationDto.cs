/*
 * Platform flags, account and tenant identifiers, and a token timeout offset.
 */
using System;

using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Configuration.Abstractions.DTOs;

public class PlatformConfigurationDto
{
    /// <summary>
    /// Without JsonProperty, these six properties use their C# names as JSON keys; the Guid ones
    /// stay null when absent.
    /// </summary>
    public bool CloudEnabled { get; set; }
    public bool IntegrationEnabled { get; set; }
    public Guid? AccountKey { get; set; }
    public string AccountName { get; set; }
    public Guid? TenantKey { get; set; }
    public string TenantName { get; set; }
    /// <summary>
    /// When serializing, an offset of zero is left out of the output.
    /// </summary>
    [JsonProperty("tokenTimeoutOffsetMinutes", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int TokenTimeoutOffsetMinutes { get; set; }
}
