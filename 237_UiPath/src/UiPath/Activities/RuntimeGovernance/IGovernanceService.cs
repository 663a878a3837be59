/*
 * Declares asynchronous rule lookup by id, plus reporting a faulted rule with an optional
 * recommendation.
 */
using System.Threading.Tasks;

namespace UiPath.Activities.RuntimeGovernance
{
    public interface IGovernanceService
    {
        Task<IRule> GetRule(string id);
        void Faulted(IRule rule, string ruleName, string activityName, string message, string recommendation = null);
    }
}
