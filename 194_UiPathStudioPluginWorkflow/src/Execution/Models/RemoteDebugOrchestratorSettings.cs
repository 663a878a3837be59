using UiPath.Studio.Orchestrator.Folders.Models;
using UiPath.Studio.Orchestrator.Folders.Models.Dtos;

namespace UiPath.Studio.Plugin.Workflow.Execution.Models;

/// <summary>
/// The unattended robot picked for a remote debugging session: the folder's user, the machine,
/// and the machine's session that runs the job.
/// </summary>
public class RemoteDebugOrchestratorSettings
{
    public RobotsFromFolderModel User { get; set; }

    public MachineDto Machine { get; set; }

    public MachineSessionRuntimeDto Robot { get; set; }
}
