/*
 * View model for an object library item in the project explorer. It shows the item's name as both
 * label and tooltip and picks its icon from the item's object model. The Factory delegate takes
 * only the parent and the item.
 */
using System.ComponentModel;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.ObjectBrowser.ProjectExplorer
{
    public class ObjectProjectItemViewModel : ProjectItemViewModelBase
    {
        public ObjectProjectItemViewModel(ProjectItemViewModelBase parent, ObjectProjectItem item, IProjectService projectService, IResourceIconsService resourceIconsService)

            : base(parent, item, projectService, resourceIconsService: resourceIconsService)
        {
            DisplayName = item.Name;
            Tooltip = item.Name;
            Icon = GetIcon(IconKeys.GetIconKey(item.ObjectModel));
        }

        public delegate ObjectProjectItemViewModel Factory(ProjectItemViewModelBase parent, ObjectProjectItem item);
    }
}
