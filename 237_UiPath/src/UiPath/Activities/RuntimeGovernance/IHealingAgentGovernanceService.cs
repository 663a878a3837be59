using System.Threading.Tasks;

namespace UiPath.Activities.RuntimeGovernance
{
    /// <summary>
    /// Answers whether self-healing and recommendations may run, and gives access to settings and
    /// rules.
    /// </summary>
    public interface IHealingAgentGovernanceService
    {
        /// <summary>
        /// Validate if recommendations are allowed.
        /// </summary>
        Task<bool?> IsRecommendationAllowedAsync();

        /// <summary>
        /// Validate if the self healing should be performed.
        /// </summary>
        Task<bool?> IsSelfHealAllowedAsync();

        /// <summary>
        /// Gets a setting from the specified key.
        /// </summary>
        /// <typeparam name="T">The type of the setting</typeparam>
        /// <param name="key">The setting's name</param>
        Task<T> GetSettingAsync<T>(string key);
        
        /// <summary>
        /// Gets a rule from the specified key.
        /// </summary>
        /// <param name="id">The rule's Id</param>
        /// <returns>Returns the IRule interface version of the rule.</returns>
        Task<IRule> GetRuleAsync(string id);
    }
}
