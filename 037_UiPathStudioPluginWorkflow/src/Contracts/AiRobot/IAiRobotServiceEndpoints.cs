using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Activities.Api.AiRobot;

namespace UiPath.Studio.Plugin.Workflow.Contracts.AiRobot
{
    /// <summary>
    /// The project-side IPC endpoint of the AI robot service: the healing files of a folder and the
    /// messages of the AI robot's web view panel.
    /// </summary>
    public interface IAiRobotServiceProjectEndpoint
    {
        Task<IEnumerable<KeyValuePair<string, HealingFilesSummary>>> LoadHealingFiles(string folderPath);

        Task<bool> OnWebViewPanelInitialization(string id);

        Task<string> HandleMessageFromWebView(string id, string message);
    }

    /// <summary>
    /// The shell-side IPC endpoint of the AI robot service.
    /// </summary>
    public interface IAiRobotServiceShellEndpoint
    {
    }

    /// <summary>
    /// The project-side IPC endpoint of the autopilot panel: the actions on its cards.
    /// </summary>
    public interface IAutopilotPanelApiProjectEndpoint
    {
        Task<Services.Void> ExecuteCardAction(string cardId);

        Task<bool> RemoveCard(string cardId);
    }
}
