/*
 * Typed model of the whole app-settings file, read and written with Newtonsoft.Json. Json.NET
 * calls each public ShouldSerializeX method to decide whether property X is written, so most
 * sections are left out when they are null or when their IsEmptyOrDefault reports nothing set.
 * NullValueHandling.Ignore drops the remaining nulls. Sections held as JObject are carried through
 * as raw JSON with no typed model. Several sections start as new instances, so code reading a
 * deserialized file can use them even when the file lacks them.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManager.Provisioner.Cli.DTOs.Interfaces;
using UiPath.ConfigCrypto.Provider;
using Newtonsoft.Json.Converters;
using System.ComponentModel;
using UiPath.TestManagementHub.Configuration.Configuration;
using Newtonsoft.Json.Linq;

namespace UiPath.TestManager.Provisioner.Cli.DTOs;

public class AppSettings : IAppSettings
{
    /// <summary>
    /// These five sections are initialised with new(). Without these checks, a fresh instance would
    /// write empty Basic, UserConfig, TaskCapture, LuceneNet and Search objects.
    /// </summary>
    public bool ShouldSerializeBasic() => Basic != null && !Basic.IsEmptyOrDefault();
    public bool ShouldSerializeUserConfig() => UserConfig != null && !UserConfig.IsEmptyOrDefault();
    public bool ShouldSerializeTaskCapture() => TaskCapture != null && !TaskCapture.IsEmptyOrDefault();
    public bool ShouldSerializeLuceneNet() => LuceneNet != null && !LuceneNet.IsEmptyOrDefault();
    public bool ShouldSerializeSearch() => Search != null && !Search.IsEmptyOrDefault();

    [JsonProperty("Basic")]
    public BasicConfiguration Basic { get; set; } = new();

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public DatabaseConfiguration Database { get; set; }
    public bool ShouldSerializeDatabase() => Database != null && !Database.IsEmptyOrDefault();

    /// <summary>
    /// Storage, Migration, Logging, NLog and SigningCredentialSettings have no ShouldSerialize
    /// method, so each is written whenever it is non-null, even if empty.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public StorageConfiguration Storage { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public SecurityConfiguration Security { get; set; }
    public bool ShouldSerializeSecurity() => Security != null && !Security.IsEmptyOrDefault();

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public MigrationConfiguration Migration { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public SwaggerDocConfiguration SwaggerDoc { get; set; }
    public bool ShouldSerializeSwaggerDoc() => SwaggerDoc != null && !SwaggerDoc.IsEmptyOrDefault();

    /// <summary>
    /// Raw JSON: whatever the file holds under Logging is read and written back as it is, with no
    /// typed checks.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public JObject Logging { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public JObject NLog { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public PlatformConfiguration Platform { get; set; }
    public bool ShouldSerializePlatform() => Platform != null && !Platform.IsEmptyOrDefault();

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public FeatureFlagsConfiguration FeatureFlags { get; set; }
    public bool ShouldSerializeFeatureFlags() => FeatureFlags != null && !FeatureFlags.IsEmptyOrDefault();

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public LaunchDarklyConfiguration LaunchDarkly { get; set; }
    public bool ShouldSerializeLaunchDarkly() => LaunchDarkly != null && !LaunchDarkly.IsEmptyOrDefault();

    /// <summary>
    /// Orchestrator, ThirdPartyApplications and IdentityServer have neither a ShouldSerialize
    /// method nor null-ignoring. They are always written, as an empty object or an empty list when
    /// nothing is set.
    /// </summary>
    [JsonProperty("Orchestrator")]
    public OrchestratorConfiguration Orchestrator { get; set; } = new();

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public JObject SigningCredentialSettings { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public ConfigEncryptionSettings ConfigEncryptionSettings { get; set; }

    /// <summary>
    /// The section is written only when Thumbprint or EncryptedKey is set. Other fields of the
    /// settings, set on their own, do not keep the section in the output.
    /// </summary>
    public bool ShouldSerializeConfigEncryptionSettings()
    {
        return ConfigEncryptionSettings != null && (ConfigEncryptionSettings.Thumbprint != null || ConfigEncryptionSettings.EncryptedKey != null);
    }

    /// <summary>
    /// Written as the enum name rather than a number, and left out entirely when it equals RSA, the
    /// declared default. For example, a value of RSA produces no EncryptionType key at all.
    /// </summary>
    [JsonProperty("EncryptionType", DefaultValueHandling = DefaultValueHandling.Ignore)]
    [JsonConverter(typeof(StringEnumConverter))]
    [DefaultValue(EncryptionType.RSA)]
    public EncryptionType EncryptionType { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public TmhTelemetryConfiguration TelemetrySettings { get; set; }
    public bool ShouldSerializeTelemetrySettings() => TelemetrySettings != null && !TelemetrySettings.IsEmptyOrDefault();

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public MaintenanceModeConfiguration MaintenanceMode { get; set; }
    public bool ShouldSerializeMaintenanceMode() => MaintenanceMode != null && !MaintenanceMode.IsEmptyOrDefault();

    /// <summary>
    /// Here, and for ChangeImpactAnalysis and Xray, the C# property name differs from the JSON key;
    /// the file uses the JSON key.
    /// </summary>
    [JsonProperty("JiraCloud", NullValueHandling = NullValueHandling.Ignore)]
    public JiraCloudConfiguration JiraCloudSettings { get; set; }
    public bool ShouldSerializeJiraCloudSettings() => JiraCloudSettings != null && !JiraCloudSettings.IsEmptyOrDefault();

    [JsonProperty("ChangeImpactAnalysis", NullValueHandling = NullValueHandling.Ignore)]
    public ChangeImpactAnalysisConfiguration ChangeImpactAnalysisSettings { get; set; }
    public bool ShouldSerializeChangeImpactAnalysisSettings() => ChangeImpactAnalysisSettings != null && !ChangeImpactAnalysisSettings.IsEmptyOrDefault();

    [JsonProperty("Xray", NullValueHandling = NullValueHandling.Ignore)]
    public XrayConfiguration XraySettings { get; set; }
    public bool ShouldSerializeXraySettings() => XraySettings != null && !XraySettings.IsEmptyOrDefault();

    [JsonProperty("ThirdPartyApplications")]
    public List<ThirdPartyApplicationConfiguration> ThirdPartyApplications { get; set; } = [];

    /// <summary>
    /// The dotted key is a single property name in the JSON object, not a nested path.
    /// </summary>
    [JsonProperty("UiPath.TestManagementHub.IdentityServer")]
    public IdentityServerConfiguration IdentityServer { get; set; } = new();

    [JsonProperty("UserConfig")]
    public UserConfiguration UserConfig { get; set; } = new();

    [JsonProperty("TaskCapture")]
    public TaskCaptureConfiguration TaskCapture { get; set; } = new();

    [JsonProperty("LuceneNet")]
    public LuceneNetConfiguration LuceneNet { get; set; } = new();

    [JsonProperty("Search")]
    public SearchConfiguration Search { get; set; } = new();
}
