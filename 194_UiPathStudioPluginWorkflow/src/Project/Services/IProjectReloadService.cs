/*
 * Confirms a project reload with a reason and an optional cancel label, and reloads asynchronously
 * with a save flag.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Project.Services
{
    public interface IProjectReloadService
    {
        bool Confirm(string reason, string cancelLabel = null);
        Task ReloadAsync(bool saveProject);
    }
}
