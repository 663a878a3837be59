using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Execution.Services
{
    /// <summary>
    /// The shell's side of the execution trail: clearing the trail that the last runs left in the
    /// open workflows.
    /// </summary>
    internal interface IExecutionTrailShellService
    {
        Task Clear();
    }
}
