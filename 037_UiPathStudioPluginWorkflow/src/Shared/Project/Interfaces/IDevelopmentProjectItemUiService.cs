using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project.ProjectData;
using UiPath.Project;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.MVVM;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Interfaces;

public interface IDevelopmentProjectItemUiService
{
    IEnumerable<ActionControlDescription> EnumerateActions(UiPath.Studio.Contracts.IProjectItem projectItem);
}
