using UiPath.UIAutomationNext.API.Models;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Reads and writes the per-application config entries, keyed by browser type, URL and application.
    /// </summary>
    internal interface IConfigDataService
    {
        Task<IEnumerable<IConfigDataEntry>> GetConfigDataEntries<TConfigData>(TargetAppDto targetApp, ConfigDataType type) where TConfigData : IConfigData, new();

        Task SaveConfigDataEntry<TConfigData>(IConfigDataEntry configDataEntry, ConfigDataType type) where TConfigData : IConfigData, new();
    }
}
