
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>Reads and adds the arguments of workflow files.</summary>
public interface IWorkflowArgumentService
{
    void CreateArguments(string file, IEnumerable<IWorkflowArgumentInfo> arguments);

    WorkflowArgumentInfo[] GetArguments(string file);
}
