/*
 * Reports automatic version mode for every publish and ignores the settings, through an explicit
 * interface implementation.
 */
using UiPath.Project;
using UiPath.Studio.Contracts.Publish;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services
{
    public class QAProjectVersionService : IProjectVersionService
    {
        ProjectVersionMode IProjectVersionService.GetVersionMode(PublishSettings settings) => ProjectVersionMode.Automatic;
    }
}
