/*
 * Holds the Azure SignalR connection settings read from JSON. Defaults apply when a key is missing
 * and are left out again on serialization, and IsEmptyOrDefault reports whether all four settings
 * are still at their defaults.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class SignalRConfiguration
{
    private const string AzureSignalRConnectionStringDefaultValue = "";
    private const bool SkipNegotiationDefaultValue = false;
    private const bool AzureSignalREnabledDefaultValue = true;
    private const int AzureSignalRConnectionCountDefaultValue = 5;

    [DefaultValue(AzureSignalRConnectionStringDefaultValue)]
    [JsonProperty("AzureSignalRConnectionString", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public string AzureSignalRConnectionString { get; set; } = "";
    
    [DefaultValue(AzureSignalRConnectionCountDefaultValue)]
    [JsonProperty("AzureSignalRConnectionCount", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public int AzureSignalRConnectionCount { get; set; } = 5;
    
    /// <summary>
    /// Since the default is true, serialization leaves out true and writes only false.
    /// </summary>
    [DefaultValue(AzureSignalREnabledDefaultValue)]
    [JsonProperty("AzureSignalREnabled", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public bool AzureSignalREnabled { get; set; } = true;
    
    [DefaultValue(SkipNegotiationDefaultValue)]
    [JsonProperty("SkipNegotiation", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public bool SkipNegotiation { get; set; } = false;
    
    public bool IsEmptyOrDefault()
    {
        // The connection string is compared with the empty string using ==, so a null value does
        // not count as default, unlike the null-tolerant checks in SwaggerDocConfiguration.
        return AzureSignalRConnectionString == AzureSignalRConnectionStringDefaultValue &&
               AzureSignalRConnectionCount == AzureSignalRConnectionCountDefaultValue && 
               AzureSignalREnabled == AzureSignalREnabledDefaultValue &&
               SkipNegotiation == SkipNegotiationDefaultValue;
    }
}
