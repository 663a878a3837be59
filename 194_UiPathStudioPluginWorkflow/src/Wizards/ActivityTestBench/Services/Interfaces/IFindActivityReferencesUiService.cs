using System.Collections.Generic;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ActivityTestBench.Services.Interfaces;

/// <summary>The activities panel's "find references" actions for one activity.</summary>
public interface IFindActivityReferencesUiService
{
    IEnumerable<ActionControlDescription> EnumerateActions(ActivityModel activity);
}
