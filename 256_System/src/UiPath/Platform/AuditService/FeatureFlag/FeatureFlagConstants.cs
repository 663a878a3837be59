/*
 * Shared string keys for the audit feature-flag handler. The flag names serve twice: as the flag
 * looked up in the feature provider and as the configuration key read for that flag's default
 * value.
 */
namespace UiPath.Platform.AuditService.FeatureFlag;

public class FeatureFlagConstants
{
    /// <summary>
    /// Same text as the literal configuration key the handler reads for the current scale unit.
    /// </summary>
    public const string ScaleUnitId = "ScaleUnitId";
    /// <summary>
    /// Custom option key under which the configured scale unit is sent with a flag request.
    /// </summary>
    public const string TargetScaleUnitId = "TargetScaleUnitId";
    /// <summary>
    /// Custom option key under which the organization Guid, as a string, is sent.
    /// </summary>
    public const string OrganizationIdCustomOption = "OrganizationId";
    public const string FeatureFlagIsOpaAuthzEnabledInAudit = "IsOpaAuthzEnabledInAudit";
    public const string FeatureFlagAuditIngestionValidateDetailsJson = "AuditIngestionValidator.ValidateDetailsJson";
    public const string FeatureFlagIsApimRoutingEnabledInAudit = "IsApimRoutingEnabledInAudit";
    public const string FeatureFlagEnableAuditReadonlyConnection = "EnableAuditReadonlyConnection";
    public const string FeatureFlagIsLocalPdpEnabledInAudit = "IsLocalPdpEnabledInAudit";
}
