using System.Collections.Generic;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Wizards.ActivityTestBench.Services.Interfaces;

/// <summary>The activities panel's test bench action for one activity (none when the activity can't be tried).</summary>
public interface ITestBenchWizardUiService
{
    IEnumerable<ActionControlDescription> EnumerateActions(ActivityModel activity);
}
