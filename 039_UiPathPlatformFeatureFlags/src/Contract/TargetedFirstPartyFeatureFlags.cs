/*
 * Holds bool switches, false by default, which a binder such as ConfigureFeatureFlags can fill
 * from flag keys that match the property names.
 */
namespace UiPath.Platform.FeatureFlags;

public class TargetedFirstPartyFeatureFlags
{
    public bool EnableOrchestratorLicensingAsFirstParty { get; set; }
    public bool EnableAiFabricLicensingAsFirstParty { get; set; }
    public bool EnableAccountLevelChangesToMarketo { get; set; }
    public bool EnableNet5LeadSignUpWithCommunityToMarketo { get; set; }
    public bool EnableNet5LeadSignUpWithTrialToMarketo { get; set; }
    public bool EnableUserLicensing { get; set; }
}
