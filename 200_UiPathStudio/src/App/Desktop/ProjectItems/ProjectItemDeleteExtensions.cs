using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.ProjectItems
{
    public static class ProjectItemDeleteExtensions
    {
        /// <summary>The item's own handling once its file is deleted; nothing for an item that has none.</summary>
        public static Task OnAfterDelete(this IProjectItem item, IProjectService projectService)
            => (item as ProjectItemBase)?.OnAfterDelete(projectService, false) ?? Task.CompletedTask;
    }
}
