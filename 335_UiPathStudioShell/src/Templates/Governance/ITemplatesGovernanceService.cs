/*
 * Governance service contract that adds three flags saying whether getting-started, marketplace
 * and official templates are enabled.
 */
using UiPath.Studio.Governance.Services;

namespace UiPath.Studio.Shell.Templates.Governance;

internal interface ITemplatesGovernanceService : ICategoryGovernanceService
{
    public bool IsGettingStartedEnabled { get; }
    public bool IsMarketplaceEnabled { get; }
    public bool IsOfficialEnabled { get; }
}
