/*
 * Holds the basic application settings read from JSON through Newtonsoft.Json. Each tunable value
 * has a private constant that serves both as the property initializer and as the DefaultValue
 * attribute, so the property gets the same fallback whether the object is built in code or
 * deserialized with Populate handling. Endpoint derives the address to use from the two URL
 * settings. IsEmptyOrDefault lets callers tell whether the section was supplied at all by
 * comparing fields against those constants.
 */
using System.ComponentModel;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.Configurations;

public class BasicConfiguration
{
    #region Properties

    private const bool EnableBackgroundTasksDefaultValue = true;
    private const bool EnableMessagingDefaultValue = true;
    private const string RequestSchemeDefaultValue = "https";
    /// <summary>
    /// For string and bool constants, default is null and false, so BackendUrl,
    /// ApplicationPathBase, EnableAutomaticMigrations, DisableCertificateValidation and
    /// LocalDevKubernetesEnvironment start out as null or false.
    /// </summary>
    private const string BackendUrlDefaultValue = default;
    private const bool EnableAutomaticMigrationsDefaultValue = default;
    private const string ApplicationPathBaseDefaultValue = default;
    private const string CORSAllowOriginsDefaultValue = "*";
    private const bool DisableCertificateValidationDefaultValue = default;
    private const bool LocalDevKubernetesEnvironmentDefaultValue = default;
    private const string PublicConfigKeysDefaultValue = "Basic:EnableBackgroundTasks";


    [JsonProperty(nameof(FrontendUrl))]
    public string FrontendUrl { get; set; }

    /// <summary>
    /// With DefaultValueHandling.Populate, Json.NET assigns the DefaultValue attribute's value when
    /// the key is absent from the JSON, so an omitted RequestScheme still ends up as https.
    /// </summary>
    [JsonProperty(nameof(RequestScheme), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(RequestSchemeDefaultValue)]
    public string RequestScheme { get; set; } = RequestSchemeDefaultValue;

    [JsonProperty(nameof(BackendUrl), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(BackendUrlDefaultValue)]
    public string BackendUrl { get; set; } = BackendUrlDefaultValue;

    [JsonIgnore]
    public string Endpoint => (string.IsNullOrEmpty(BackendUrl)) ? FrontendUrl : BackendUrl;

    [JsonProperty(nameof(EnableAutomaticMigrations), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(EnableAutomaticMigrationsDefaultValue)]
    public bool EnableAutomaticMigrations { get; set; } = EnableAutomaticMigrationsDefaultValue;


    [JsonProperty(nameof(EnableBackgroundTasks), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(EnableBackgroundTasksDefaultValue)]
    public bool EnableBackgroundTasks { get; set; } = EnableBackgroundTasksDefaultValue;

    [JsonProperty(nameof(EnableMessaging), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(EnableMessagingDefaultValue)]
    public bool EnableMessaging { get; set; } = EnableMessagingDefaultValue;
    
    [JsonProperty(nameof(ApplicationPathBase), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(ApplicationPathBaseDefaultValue)]
    public string ApplicationPathBase { get; set; } = ApplicationPathBaseDefaultValue;

    [JsonProperty(nameof(CORSAllowOrigins), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(CORSAllowOriginsDefaultValue)]
    public string CORSAllowOrigins { get; set; } = CORSAllowOriginsDefaultValue;

    [JsonProperty(nameof(DisableCertificateValidation), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(DisableCertificateValidationDefaultValue)]
    public bool DisableCertificateValidation { get; set; } = DisableCertificateValidationDefaultValue;

    [JsonProperty(nameof(LocalDevKubernetesEnvironment), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(LocalDevKubernetesEnvironmentDefaultValue)]
    public bool LocalDevKubernetesEnvironment { get; set; } = LocalDevKubernetesEnvironmentDefaultValue;

    [JsonProperty(nameof(PublicConfigKeys), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(PublicConfigKeysDefaultValue)]
    public string PublicConfigKeys { get; set; } = PublicConfigKeysDefaultValue;
    #endregion

    #region Methods

    /// <summary>
    /// Returns true only when FrontendUrl is null and every compared setting still holds its
    /// default constant; for RequestScheme, either null or https counts as default.
    /// </summary>
    public bool IsEmptyOrDefault()
    {
        var isEmptyOrDefault = FrontendUrl is null
                               && ( RequestScheme is null || RequestScheme == RequestSchemeDefaultValue)
                               && EnableAutomaticMigrations == EnableAutomaticMigrationsDefaultValue
                               && EnableBackgroundTasks == EnableBackgroundTasksDefaultValue
                               && ApplicationPathBase == ApplicationPathBaseDefaultValue
                               && BackendUrl == BackendUrlDefaultValue
                               && DisableCertificateValidation == DisableCertificateValidationDefaultValue;

        // The LocalDevKubernetesEnvironment check is folded in with &=, so this one field
        // differing also makes the result false.
        isEmptyOrDefault &= LocalDevKubernetesEnvironment == LocalDevKubernetesEnvironmentDefaultValue;

        return isEmptyOrDefault;
    }
    #endregion
}
