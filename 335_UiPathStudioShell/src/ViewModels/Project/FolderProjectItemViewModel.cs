/*
 * Represents a folder node in the project tree. Unlike a file node, it is itself the drop target.
 * Both external files and dragged tree items are passed to the drop behavior with this folder as
 * the destination. Its Open menu entry uses the folder behavior's OpenCommand with the folder icon
 * and is marked as the default entry. Rename, delete and model actions come from the base menu.
 */
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Shell.ViewModels.Project.Behaviors;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Shell.ViewModels.Project
{
    internal class FolderProjectItemViewModel : FileSystemProjectItemViewModelBase
    {
        private readonly IFolderProjectItemBehavior _behavior;
        private readonly IFileSystemProjectItemDropBehavior _dropBehavior;

        public FolderProjectItemViewModel(
            ProjectItemViewModelBase parent,
            FolderProjectItem projectItem,
            IFolderProjectItemBehavior behavior,
            IFileSystemProjectItemDropBehavior dropBehavior,
            IResourceIconsService resourceIconsService,
            IProjectService projectService)
            : base(parent, projectItem, behavior, resourceIconsService, projectService)
        {
            _projectService = projectService;
            _behavior = behavior;
            _dropBehavior = dropBehavior;
        }

        /// <summary>
        /// The folder passes itself as the target, whereas file nodes pass their parent.
        /// </summary>
        public override bool CanAcceptDropFiles(string[] draggedFiles) => _dropBehavior.CanAcceptDropFiles(this, draggedFiles);

        public override Task AcceptDropFiles(string[] droppedFiles, bool allowDuplicates = false) => _dropBehavior.AcceptDropFiles(this, droppedFiles, allowDuplicates);

        /// <summary>
        /// Acceptance of tree items is decided entirely by the drop behavior for this folder.
        /// </summary>
        public override bool CanAcceptDrop(ProjectItemViewModelBase draggedObject) => _dropBehavior.CanAcceptDrop(this, draggedObject);

        public override async Task AcceptDrop(IEnumerable<ProjectItemViewModelBase> droppedObjects)
        {
            // The drop is awaited, so the caller's task completes only after the drop behavior
            // finishes.
            await _dropBehavior.AcceptDropAsync(this, droppedObjects);
        }

        protected override void AddOpenMenuItem(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            AddMenuItem(menuItems, strings.ProjectExplorer_OpenContextMenu_Header, _behavior.OpenCommand, this, GetIcon(OpenFileLocationUri), isDefault: true);
        }
    }
}
