/*
 * Turns a sequence of activity models into package modern information entries.
 */
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    interface IModernFilterService
    {
        public IEnumerable<PackageModernInfo> GetPackageModels(IEnumerable<ActivityModel> activityModels);
    }
}
