/*
 * Represents a single file as a node in the project explorer tree. Open and open-file-location
 * actions go to an injected file behavior, and drops go to a drop behavior with the parent node as
 * the target. The node also adds an open-file-location entry to the inherited context menu. It
 * marks itself distinct when its path matches the current project's default entry point, checked
 * once at construction and again on each UpdateIsDistinct call.
 */
using System.Threading.Tasks;
using System.Windows.Media;
using UiPath.Project;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.Utilities.Drawing;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.ViewModels
{
    public class FileProjectItemViewModel : FileSystemProjectItemViewModelBase
    {
        /// <summary>
        /// Passed as the position argument of AddMenuItem for the open-file-location entry only;
        /// the other entries are added without a position.
        /// </summary>
        protected const int OpenFileLocationMenuPosition = 1;
        /// <summary>
        /// Kept with the file-specific type because the base only holds an
        /// IFileSystemProjectItemBehavior, which lacks OpenCommand and OpenFileLocationCommand.
        /// </summary>
        private readonly IFileProjectItemBehavior _behavior;
        private readonly IFileSystemProjectItemDropBehavior _dropBehavior;

        public FileProjectItemViewModel(
            ProjectItemViewModelBase parent,
            FileProjectItem file,
            IFileProjectItemBehavior behavior,
            IFileSystemProjectItemDropBehavior dropBehavior,
            IResourceIconsService resourceIconsService,
            IProjectService projectService)
            : base(parent, file, behavior, resourceIconsService, projectService)
        {
            _behavior = behavior;
            _dropBehavior = dropBehavior;
            // Runs after both fields are set and after the base constructor has already called
            // Model.OnCreated.
            SetAsDistinctIfEntryPoint();
        }

        /// <summary>
        /// The parent is passed as the target, so files dragged onto a file are judged and added as
        /// if dropped onto its containing node.
        /// </summary>
        public override bool CanAcceptDropFiles(string[] draggedFiles)
            => _dropBehavior.CanAcceptDropFiles(Parent, draggedFiles);

        public override Task AcceptDropFiles(string[] droppedFiles, bool allowDuplicates = false)
            => _dropBehavior.AcceptDropFiles(Parent, droppedFiles, allowDuplicates);

        public override void Execute()
        {
            // Guard makes Execute a silent no-op while the open command is disabled, the same
            // pattern the base uses for Delete and Rename.
            if (!_behavior.OpenCommand.CanExecute(this))
                return;

            _behavior.OpenCommand.Execute(this);
        }

        /// <summary>
        /// The check is synchronous, so its result is wrapped in an already completed Task to fit
        /// the async override.
        /// </summary>
        public override Task UpdateIsDistinct()
        {
            SetAsDistinctIfEntryPoint();
            return Task.FromResult(true);
        }

        protected override void AddOpenMenuItem(System.Collections.ObjectModel.ObservableCollection<IContextMenuItemViewModel> menuItems)
            => AddMenuItem(menuItems, LocalizationResources.strings.ProjectExplorer_OpenContextMenu_Header, _behavior.OpenCommand, this, GetIcon(OpenImageUri));

        protected void AddOpenFileLocation(System.Collections.ObjectModel.ObservableCollection<IContextMenuItemViewModel> menuItems)
            => AddMenuItem(menuItems, LocalizationResources.strings.ProjectExplorer_OpenFileLocationContextMenu_Header, _behavior.OpenFileLocationCommand, this, GetIcon(OpenFileLocationUri), null, true, OpenFileLocationMenuPosition);

        /// <summary>
        /// The base adds Open, Rename, Delete and model actions first; the file-location entry then
        /// goes in at its explicit position.
        /// </summary>
        protected override void AddMenuItems(System.Collections.ObjectModel.ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            base.AddMenuItems(menuItems);
            AddOpenFileLocation(menuItems);
        }

        /// <summary>
        /// The model's icon resource wins; only when GetIcon returns null for it is an image
        /// derived from the file path used.
        /// </summary>
        protected override DrawingImage GetIcon()
            => GetIcon(Model.IconUri) ?? IconTools.GetDrawingImageForFile(Path);

        /// <summary>
        /// Tree items dropped onto a file are judged by the parent; a node with no parent rejects
        /// them.
        /// </summary>
        public override bool CanAcceptDrop(ProjectItemViewModelBase draggedObject)
            => Parent?.CanAcceptDrop(draggedObject) ?? false;

        public override async Task AcceptDrop(System.Collections.Generic.IEnumerable<ProjectItemViewModelBase> droppedObjects)
        {
            // With no parent ProjectItemViewModelBase, the drop is ignored without error.
            if (Parent is ProjectItemViewModelBase viewModel)
                await viewModel.AcceptDrop(droppedObjects);
        }

        private void SetAsDistinctIfEntryPoint()
        {
            // The == true comparison turns a null at any step (no service, no open project, no
            // entry point) into false. Example: entry point location equal to this file's Path
            // under IsPathEqual gives IsDistinct true.
            IsDistinct = _projectService?.CurrentProject?.DefaultEntryPoint?.Location.IsPathEqual(Path) == true;
        }
    }
}
