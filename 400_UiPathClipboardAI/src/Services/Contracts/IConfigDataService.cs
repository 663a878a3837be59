/*
 * Reads the config entries of one type for a target app and saves a single entry; both calls are
 * generic over a config class that must have a public parameterless constructor.
 */
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.API.Models;

namespace UiPath.ClipboardAI.Services.Contracts;
internal interface IConfigDataService
{
    Task<IEnumerable<IConfigDataEntry>> GetConfigDataEntries<TConfig>(TargetAppDto appModel, ConfigDataType type) where TConfig : IConfigData, new();
    Task SaveConfigDataEntry<TConfig>(IConfigDataEntry configEntry, ConfigDataType type) where TConfig : IConfigData, new();
}
