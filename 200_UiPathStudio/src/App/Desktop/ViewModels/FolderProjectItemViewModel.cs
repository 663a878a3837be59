/*
 * Represents a folder as a node in the project explorer tree. Unlike the file node, the folder
 * passes itself as the target to its drop behavior, so it receives both dropped files and dragged
 * tree items directly. Its menu adds only an Open entry, bound to the folder behavior's command,
 * on top of the shared Rename, Delete and model actions.
 */
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.ViewModels
{
    public class FolderProjectItemViewModel : FileSystemProjectItemViewModelBase
    {
        /// <summary>
        /// Kept as the folder-specific type for its OpenCommand, which the base behavior interface
        /// does not expose.
        /// </summary>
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
        /// The folder itself is the drop target here, whereas a file node forwards to its parent.
        /// </summary>
        public override bool CanAcceptDropFiles(string[] draggedFiles)
            => _dropBehavior.CanAcceptDropFiles(this, draggedFiles);

        public override Task AcceptDropFiles(string[] droppedFiles, bool allowDuplicates = false)
            => _dropBehavior.AcceptDropFiles(this, droppedFiles, allowDuplicates);

        /// <summary>
        /// Tree-item drops are decided by the drop behavior too, not by the parent as in the file
        /// node.
        /// </summary>
        public override bool CanAcceptDrop(ProjectItemViewModelBase draggedObject)
            => _dropBehavior.CanAcceptDrop(this, draggedObject);

        public override async Task AcceptDrop(System.Collections.Generic.IEnumerable<ProjectItemViewModelBase> droppedObjects)
        {
            await _dropBehavior.AcceptDropAsync(this, droppedObjects);
        }

        /// <summary>
        /// Uses the folder icon key rather than OpenImageUri for the Open entry.
        /// </summary>
        protected override void AddOpenMenuItem(System.Collections.ObjectModel.ObservableCollection<IContextMenuItemViewModel> menuItems)
            => AddMenuItem(menuItems, LocalizationResources.strings.ProjectExplorer_OpenContextMenu_Header, _behavior.OpenCommand, this, GetIcon(OpenFileLocationUri));
    }
}
