using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.Studio.Governance.Models;

namespace UiPath.Studio.Governance.Services
{
    /// <summary>
    /// Gives the settings in force of one category, for the policy files that the generator exports.
    /// </summary>
    public interface IGovernanceCategoryConfigProvider
    {
        Task<GovernanceCategoryConfig> GetCategoryConfigAsync(string profileKey);

        /// <summary>The same settings in the server's (robotics ops) policy format.</summary>
        Task<JObject> GetCategoryConfigInRoboticOpsFormatAsync(string profileKey);
    }
}
