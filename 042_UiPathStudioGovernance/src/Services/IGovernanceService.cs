using System;
using UiPath.Studio.Governance.Models;

namespace UiPath.Studio.Governance.Services
{
    /// <summary>
    /// The governance policy in force, as the host loads it.
    /// </summary>
    public interface IGovernanceService
    {
        GovernanceState State { get; }

        string Source { get; }

        ConfigInfo Info { get; }

        event EventHandler StateChanged;

        /// <summary>
        /// Raised with whether the server's policy can be exported.
        /// </summary>
        event EventHandler<bool> ModernPolicyGenerateChanged;

        /// <summary>
        /// The policy's config of category <typeparamref name="T"/> for the profile; null when the policy has none.
        /// </summary>
        T GetCategoryConfig<T>(string profileKey) where T : GovernanceCategoryConfig;
    }
}
