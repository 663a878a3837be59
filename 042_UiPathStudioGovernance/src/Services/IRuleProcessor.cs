using Newtonsoft.Json.Linq;
using UiPath.Studio.Governance.Models;
using UiPath.Studio.Orchestrator.RoboticsOps.Model;

namespace UiPath.Studio.Governance.Services
{
    /// <summary>
    /// Turns one category's rules of a policy into its config, and a config back into rules.
    /// </summary>
    public interface IRuleProcessor
    {
        T ProcessRules<T>(RoboticsOpsResponse response) where T : GovernanceCategoryConfig;

        JObject ProcessCategoryConfig<T>(T config) where T : GovernanceCategoryConfig;
    }
}
