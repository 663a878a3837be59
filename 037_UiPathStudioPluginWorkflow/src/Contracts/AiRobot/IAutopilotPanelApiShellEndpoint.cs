using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Contracts.AiRobot
{
    /// <summary>
    /// The shell-side IPC endpoint of the autopilot panel: the project process registers and removes its
    /// cards here.
    /// </summary>
    public interface IAutopilotPanelApiShellEndpoint
    {
        /// <summary>Shows a card; gives the id the shell gave it.</summary>
        Task<string> RegisterCard(string title, string description, string actionDisplayName, bool linkedToCurrentWorkflow);

        Task<Services.Void> RemoveCard(string cardId);
    }
}
