using System;

namespace UiPath.Studio.Governance.Services
{
    /// <summary>
    /// The governance of one category of features (such as templates): the services of each category
    /// derive from it with the flags of their category.
    /// </summary>
    public interface ICategoryGovernanceService
    {
        /// <summary>Raised after the category's config was read again for a new policy.</summary>
        event EventHandler GovernanceStateChanged;
    }
}
