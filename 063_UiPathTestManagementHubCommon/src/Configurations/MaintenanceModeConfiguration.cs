/*
 * Holds whether maintenance mode is enabled, defaulting to true, and a state sync interval in
 * seconds, defaulting to 10. IsEmptyOrDefault compares both against those defaults.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class MaintenanceModeConfiguration
{
    private const bool DefaultEnabled = true;
    private const int DefaultMaintenanceModeStateSyncIntervalSeconds = 10;

    public bool IsEmptyOrDefault() =>
        Enabled == DefaultEnabled && MaintenanceModeStateSyncIntervalSeconds == DefaultMaintenanceModeStateSyncIntervalSeconds;

    [JsonProperty(nameof(Enabled), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(DefaultEnabled)]
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// The JSON key drops the Seconds suffix, so configuration files must use
    /// MaintenanceModeStateSyncInterval.
    /// </summary>
    [JsonProperty("MaintenanceModeStateSyncInterval", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(DefaultMaintenanceModeStateSyncIntervalSeconds)]
    public int MaintenanceModeStateSyncIntervalSeconds { get; set; } = 10;
}
