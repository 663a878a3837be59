using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.Triggers
{
    /// <summary>
    /// Lists the start triggers of the project's workflows, from the project's analysis database.
    /// </summary>
    public interface ITriggerEnumerationService
    {
        Task<IReadOnlyCollection<IStartTriggersModel>> GetAllStartTriggersUsingDatabase();
    }
}
