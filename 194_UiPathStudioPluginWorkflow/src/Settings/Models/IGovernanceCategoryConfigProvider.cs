using Newtonsoft.Json.Linq;
using System.Threading.Tasks;
using System;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Contracts;
using UiPath.Studio.Governance.Models;
using UiPath.Studio.Governance.Services;
using UiPath.Studio.Plugin.Workflow.Settings.Models;

namespace UiPath.Studio.Plugin.Workflow.Settings.Models;

public interface IGovernanceCategoryConfigProvider
{
    Task<GovernanceCategoryConfig> GetCategoryConfigAsync(string profileKey);

    Task<JObject> GetCategoryConfigInRoboticOpsFormatAsync(string profileKey);
}
