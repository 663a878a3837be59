/*
 * Decides audit feature flags per organization by building segmentation options and asking the
 * feature provider for a boolean. Each public check sends the organization id both as the user id
 * and as an OrganizationId custom option, and passes a default read from configuration under the
 * flag's own name; GetValue<bool> yields false when that key is missing. The APIM routing and
 * read-only connection checks also send the configured scale unit as a TargetScaleUnitId option.
 * Each result is logged at debug level with the method and flag names before it is returned.
 */
using UiPath.Platform.FeatureFlags;
using UiPath.Platform.Logging.Abstractions;
using Microsoft.Extensions.Configuration;

namespace UiPath.Platform.AuditService.FeatureFlag;

public class TargetedFeatureFlagHandler : ITargetedFeatureFlagHandler
{
    /// <summary>
    /// Source of flag values; every check goes through it via GetTargetedFeatureFlagValue.
    /// </summary>
    private readonly IFeatureProvider _featureProvider;
    private readonly IUiPathLogger<TargetedFeatureFlagHandler> _logger;
    /// <summary>
    /// Supplies the fallback value for each flag and, for two checks, the scale unit id.
    /// </summary>
    private readonly IConfiguration _configuration;

    public TargetedFeatureFlagHandler(IFeatureProvider featureProvider, IUiPathLogger<TargetedFeatureFlagHandler> logger, IConfiguration configuration)
    {
        _featureProvider = featureProvider;
        _logger = logger;
        _configuration = configuration;
    }

    public bool IsOpaAuthzEnabledInAudit(Guid organizationId)
    {
        // The case-insensitive comparer lets a lookup such as "organizationid" match the
        // OrganizationId key.
        var customOptions = new Dictionary<string, UiPathFFValue>(StringComparer.InvariantCultureIgnoreCase)
        {
            {FeatureFlagConstants.OrganizationIdCustomOption, UiPathFFValue.Of(organizationId.ToString())}
        };

        // The configuration default is read anew on every call, so a changed setting takes effect
        // without rebuilding this handler.
        var result = GetTargetedFeatureFlagValue(FeatureFlagConstants.FeatureFlagIsOpaAuthzEnabledInAudit,
                customOptions, organizationId.ToString(), _configuration.GetValue<bool>(FeatureFlagConstants.FeatureFlagIsOpaAuthzEnabledInAudit));
        _logger.LogDebug("{0} - {1} is {2} for organization {3}.",nameof(IsOpaAuthzEnabledInAudit).AsNotPii(), FeatureFlagConstants.FeatureFlagIsOpaAuthzEnabledInAudit.AsNotPii(), result.AsNotPii(), organizationId.AsNotPii());
        return result;
    }
    
    public bool ShouldValidateDetailsAsJson(Guid organizationId)
    {
        var customOptions = new Dictionary<string, UiPathFFValue>(StringComparer.InvariantCultureIgnoreCase)
        {
            {FeatureFlagConstants.OrganizationIdCustomOption, UiPathFFValue.Of(organizationId.ToString())}
        };

        var result = GetTargetedFeatureFlagValue(FeatureFlagConstants.FeatureFlagAuditIngestionValidateDetailsJson,
                customOptions, organizationId.ToString(), _configuration.GetValue<bool>(FeatureFlagConstants.FeatureFlagAuditIngestionValidateDetailsJson));
        _logger.LogDebug("{0} - {1} is {2} for organization {3}.",nameof(ShouldValidateDetailsAsJson).AsNotPii(), FeatureFlagConstants.FeatureFlagAuditIngestionValidateDetailsJson.AsNotPii(), result.AsNotPii(), organizationId.AsNotPii());
        return result;
    }

    public bool IsApimRoutingEnabledInAudit(Guid organizationId)
    {
        // Read from the raw "ScaleUnitId" key on each call; the value is whatever configuration
        // holds, including null when unset.
        var scaleUnitId = _configuration["ScaleUnitId"];
        // Adds the scale unit as a second option so a flag can target both the organization and
        // the scale unit this instance runs in.
        var customOptions = new Dictionary<string, UiPathFFValue>(StringComparer.InvariantCultureIgnoreCase)
        {
            {FeatureFlagConstants.OrganizationIdCustomOption, UiPathFFValue.Of(organizationId.ToString())},
            {FeatureFlagConstants.TargetScaleUnitId, UiPathFFValue.Of(scaleUnitId)}
        };

        var result = GetTargetedFeatureFlagValue(FeatureFlagConstants.FeatureFlagIsApimRoutingEnabledInAudit,
                customOptions, organizationId.ToString(), _configuration.GetValue<bool>(FeatureFlagConstants.FeatureFlagIsApimRoutingEnabledInAudit));
        _logger.LogDebug("{0} - {1} is {2} for organization {3}.",nameof(IsApimRoutingEnabledInAudit).AsNotPii(), FeatureFlagConstants.FeatureFlagIsApimRoutingEnabledInAudit.AsNotPii(), result.AsNotPii(), organizationId.AsNotPii());
        return result;
    }

    /// <summary>
    /// The Guid is used as an organization id here, in the custom options, user id and log line,
    /// exactly like the other checks.
    /// </summary>
    public bool EnableAuditReadonlyConnection(Guid organizationId)
    {
        var scaleUnitId = _configuration["ScaleUnitId"];
        var customOptions = new Dictionary<string, UiPathFFValue>(StringComparer.InvariantCultureIgnoreCase)
        {
            {FeatureFlagConstants.OrganizationIdCustomOption, UiPathFFValue.Of(organizationId.ToString())},
            {FeatureFlagConstants.TargetScaleUnitId, UiPathFFValue.Of(scaleUnitId)}
        };

        var result = GetTargetedFeatureFlagValue(FeatureFlagConstants.FeatureFlagEnableAuditReadonlyConnection,
            customOptions, organizationId.ToString(), _configuration.GetValue<bool>(FeatureFlagConstants.FeatureFlagEnableAuditReadonlyConnection));
        _logger.LogDebug("{0} - {1} is {2} for organization {3}.", nameof(EnableAuditReadonlyConnection).AsNotPii(),
            FeatureFlagConstants.FeatureFlagEnableAuditReadonlyConnection.AsNotPii(), result.AsNotPii(), organizationId.AsNotPii());
        return result;
    }

    /// <summary>
    /// Same shape as IsOpaAuthzEnabledInAudit but for the local PDP flag, sending only the
    /// organization option.
    /// </summary>
    public bool isOpaLocalPdpEnabledInAudit(Guid organizationId)
    {
        var customOptions = new Dictionary<string, UiPathFFValue>(StringComparer.InvariantCultureIgnoreCase)
        {
            {FeatureFlagConstants.OrganizationIdCustomOption, UiPathFFValue.Of(organizationId.ToString())}
        };
        var result = GetTargetedFeatureFlagValue(FeatureFlagConstants.FeatureFlagIsLocalPdpEnabledInAudit,
                customOptions, organizationId.ToString(), _configuration.GetValue<bool>(FeatureFlagConstants.FeatureFlagIsLocalPdpEnabledInAudit));
        _logger.LogDebug("{0} - {1} is {2} for organization {3}.",nameof(isOpaLocalPdpEnabledInAudit).AsNotPii(), FeatureFlagConstants.FeatureFlagIsLocalPdpEnabledInAudit.AsNotPii(), result.AsNotPii(), organizationId.AsNotPii());
        return result;
    }


    /// <summary>
    /// Shared last step of every check: wraps the user id and custom options into one request and
    /// asks the provider. All callers pass non-null options and a user id, though both parameters
    /// allow null.
    /// </summary>
    private bool GetTargetedFeatureFlagValue(string featureFlagName, Dictionary<string, UiPathFFValue>? customOptions,
        string? userId, bool defaultValue)
    {
        var requestOptions = new RequestSegmentationOptions
        {
            UserId = userId,
            CustomOptions = customOptions
        };
        // The provider receives defaultValue as its fallback, so for example a missing
        // configuration key makes that fallback false.
        return _featureProvider.GetBool(featureFlagName, requestOptions, defaultValue);
    }
}
