using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.Common.Configurations;

/// <summary>
/// The "FeatureFlags" section. Its flags are kept as read, so a settings file written back keeps
/// them; with none, the section counts as empty.
/// </summary>
public class FeatureFlagsConfiguration
{
    [JsonExtensionData]
    public IDictionary<string, JToken> Flags { get; set; } = new Dictionary<string, JToken>();

    public bool IsEmptyOrDefault() => Flags == null || Flags.Count == 0;

    // The named flags read and write their entry in Flags, so the settings binder and a settings
    // file written back see the same values; a missing or unreadable entry is off.
    [JsonIgnore]
    public bool Multitenancy { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool NotificationService { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool SignalR { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool EnableOrchestratorDataSync { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool SAPConnector { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool SAPChangeImpactMining { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool CustomRoles { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool ActivityCoverage { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool ReExecution { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool PendingExecution { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool AIGenTCEnabled { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool RPATenantProcessMap { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool ParameterizeTests { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool EnforceExecutionOrder { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool TenantLevelRbac { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool InsightsEnabled { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool OverrideResult { get => Get(); set => Set(value); }

    [JsonIgnore]
    public bool ConnectorDeprecationEnabled { get => Get(); set => Set(value); }

    private bool Get([CallerMemberName] string name = null) =>
        Flags != null && Flags.TryGetValue(name, out var value) && bool.TryParse(value?.ToString(), out var enabled) && enabled;

    private void Set(bool value, [CallerMemberName] string name = null) => (Flags ??= new Dictionary<string, JToken>())[name] = value;
}
