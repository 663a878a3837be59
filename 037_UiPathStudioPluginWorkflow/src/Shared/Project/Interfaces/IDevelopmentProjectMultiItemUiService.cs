using System.Collections.Generic;
using System.Linq;
using System;
using UiPath.Project;
using UiPath.Studio.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

public interface IDevelopmentProjectMultiItemUiService
{
    IEnumerable<ActionControlDescription> EnumerateActions(IEnumerable<IProjectItem> projectItems);
}
