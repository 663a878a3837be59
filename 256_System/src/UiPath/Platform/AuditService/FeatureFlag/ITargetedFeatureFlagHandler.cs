/*
 * Per-Guid boolean feature checks for the audit service; the implementation treats every Guid it
 * receives as an organization id.
 */
namespace UiPath.Platform.AuditService.FeatureFlag;

public interface ITargetedFeatureFlagHandler
{
    bool IsOpaAuthzEnabledInAudit(Guid organizationId);
    bool ShouldValidateDetailsAsJson(Guid organizationId);
    bool IsApimRoutingEnabledInAudit(Guid organizationId);
    bool EnableAuditReadonlyConnection(Guid scaleUnitId);
    bool isOpaLocalPdpEnabledInAudit(Guid organizationId);
}
