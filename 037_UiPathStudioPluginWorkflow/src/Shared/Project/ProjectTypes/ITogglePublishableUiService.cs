using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using UiPath.Project;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectTypes;

public interface ITogglePublishableUiService
{
    IEnumerable<ActionControlDescription> EnumerateActions(IProjectItem item);
}
