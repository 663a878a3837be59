/*
 * Holds platform integration switches, default account and tenant identity, proxy and licensing
 * service addresses, and a token timeout offset. IsEmptyOrDefault reports an untouched
 * configuration. PlatformConfigurationValidator, built on FluentValidation through
 * ConfigurationValidator, checks the two license URLs only when IsPlatformLicensingEnabled returns
 * true for the configuration.
 */
using System;
using System.ComponentModel;
using FluentValidation;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Common.Configurations;

public class PlatformConfiguration
{
    private const bool EnabledDefaultValue = false;

    private const int DefaultTokenTimeoutOffsetMinutes = 8;

    [JsonProperty(nameof(CloudEnabled), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(EnabledDefaultValue)]
    public bool CloudEnabled { get; set; } = EnabledDefaultValue;

    [JsonProperty(nameof(IntegrationEnabled), DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(EnabledDefaultValue)]
    public bool IntegrationEnabled { get; set; } = EnabledDefaultValue;

    /// <summary>
    /// The key is nullable, so an absent key stays distinct from Guid.Empty. Populate without a
    /// DefaultValue attribute leaves it null.
    /// </summary>
    [JsonProperty(nameof(DefaultAccountKey), DefaultValueHandling = DefaultValueHandling.Populate)]
    public Guid? DefaultAccountKey { get; set; }

    [JsonProperty(nameof(DefaultAccountName), DefaultValueHandling = DefaultValueHandling.Populate)]
    public string DefaultAccountName { get; set; }

    [JsonProperty(nameof(DefaultTenantKey), DefaultValueHandling = DefaultValueHandling.Populate)]
    public Guid? DefaultTenantKey { get; set; }

    [JsonProperty(nameof(DefaultTenantName), DefaultValueHandling = DefaultValueHandling.Populate)]
    public string DefaultTenantName { get; set; }

    [JsonProperty(nameof(KnownProxies), DefaultValueHandling = DefaultValueHandling.Populate)]
    public string KnownProxies { get; set; }

    [JsonProperty(nameof(ResourceManagerUrl))]
    public string ResourceManagerUrl { get; set; }

    [JsonProperty(nameof(AccountantUrl))]
    public string AccountantUrl { get; set; }

    /// <summary>
    /// Unlike the other keys here, this JSON key starts lowercase. Newtonsoft falls back to a
    /// case-insensitive match on read, but written output uses exactly this key.
    /// </summary>
    [JsonProperty("tokenTimeoutOffsetMinutes", DefaultValueHandling = DefaultValueHandling.Populate)]
    [DefaultValue(DefaultTokenTimeoutOffsetMinutes)]
    public int TokenTimeoutOffsetMinutes { get; set; } = DefaultTokenTimeoutOffsetMinutes;

    /// <summary>
    /// True only when both switches are off, the account, tenant and URL fields are null, and the
    /// offset is still 8. An empty string in any of those string fields already counts as
    /// configured.
    /// </summary>
    public bool IsEmptyOrDefault()
    {
        return
            !CloudEnabled
            && !IntegrationEnabled
            && DefaultAccountKey is null
            && DefaultAccountName is null
            && DefaultTenantKey is null
            && DefaultTenantName is null
            && ResourceManagerUrl is null
            && AccountantUrl is null
            && TokenTimeoutOffsetMinutes == DefaultTokenTimeoutOffsetMinutes;
    }
}

/// <summary>
/// Rules are registered in the constructor. The messages use the {PropertyValue} placeholder to
/// echo the rejected URL back.
/// </summary>
public class
    PlatformConfigurationValidator : ConfigurationValidator<PlatformConfiguration>
{
    public PlatformConfigurationValidator()
    {
        // Both URL rules sit inside this condition, so with licensing off, empty or malformed URLs
        // pass validation.
        When(cfg => cfg.IsPlatformLicensingEnabled(),
            () =>
            {
                RuleFor(cfg => cfg.ResourceManagerUrl)
                    .NotEmpty()
                    .WithMessage("License Resource Manager URI is empty")
                    .Must(uri => Uri.IsWellFormedUriString(string.Format(uri, "test"), UriKind.Absolute))
                    .WithMessage("License Resource Manager URI is invalid [{PropertyValue}]");

                RuleFor(cfg => cfg.AccountantUrl)
                    .NotEmpty()
                    .WithMessage("License Accountant URI is empty")
                    .Must(uri => Uri.IsWellFormedUriString(string.Format(uri, "test"), UriKind.Absolute))
                    .WithMessage("License Accountant URI is invalid [{PropertyValue}]");
            });
    }
}
