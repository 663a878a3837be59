using System.Threading.Tasks;

namespace UiPath.Studio.Governance.Services
{
    /// <summary>
    /// Exports the settings in force as a policy file.
    /// </summary>
    public interface IGovernanceGenerator
    {
        Task GenerateAsync(string filePath);

        Task GenerateRoboticOpsAsync(string filePath);

        /// <summary>Adds a category whose settings in force the generated policies hold.</summary>
        void RegisterCategoryConfigProvider(IGovernanceCategoryConfigProvider provider);
    }
}
