/*
 * Represents a single file node in the project tree. Opening and the open-location entry are
 * delegated to the file behavior's commands. Drops are passed to the drop behavior or the parent
 * node with the parent as the target, so dropping onto a file acts like dropping onto its folder.
 * The node marks itself distinct when its path equals the current project's default entry point,
 * both at construction and whenever UpdateIsDistinct is called. Its context menu extends the base
 * entries with an open-file-location item.
 */
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Shell.ViewModels.Project.Behaviors;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Contracts.Desktop;
using System.Collections.Generic;
using UiPath.Studio.Contracts;
using UiPath.Studio.App.Desktop.Utilities.Drawing;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Shell.ViewModels.Project
{
    internal class FileProjectItemViewModel : FileSystemProjectItemViewModelBase
    {
        /// <summary>
        /// Position handed to AddMenuItem for the open-location entry, which is added after the
        /// base Open, Rename, Delete and model actions are already in the list.
        /// </summary>
        protected const int OpenFileLocationMenuPosition = 1;
        private readonly IFileProjectItemBehavior _behavior;
        private readonly IFileSystemProjectItemDropBehavior _dropBehavior;

        public FileProjectItemViewModel(
            ProjectItemViewModelBase parent, FileProjectItem file,
            IFileProjectItemBehavior behavior,
            IFileSystemProjectItemDropBehavior dropBehavior,
            IResourceIconsService resourceIconsService,
            IProjectService projectService)
            : base(parent, file, behavior, resourceIconsService, projectService)
        {
            _behavior = behavior;
            _dropBehavior = dropBehavior;
            SetAsDistinctIfEntryPoint();
        }

        public override bool CanAcceptDropFiles(string[] draggedFiles) => _dropBehavior.CanAcceptDropFiles(Parent, draggedFiles);

        public override Task AcceptDropFiles(string[] droppedFiles, bool allowDuplicates = false) => _dropBehavior.AcceptDropFiles(Parent, droppedFiles, allowDuplicates);

        /// <summary>
        /// Goes through the behavior's OpenCommand and checks CanExecute first, so an item the
        /// command rejects is silently ignored.
        /// </summary>
        public override void Execute()
        {
            if (!_behavior.OpenCommand.CanExecute(this))
            {
                return;
            }
            _behavior.OpenCommand.Execute(this);
        }

        public override Task UpdateIsDistinct()
        {
            SetAsDistinctIfEntryPoint();
            // The entry-point check is synchronous, so an already completed task is returned.
            return Task.FromResult(true);
        }

        protected override void AddOpenMenuItem(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            AddMenuItem(menuItems, strings.ProjectExplorer_OpenContextMenu_Header, _behavior.OpenCommand, this, GetIcon(OpenImageUri), isDefault: true);
        }

        protected void AddOpenFileLocation(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            AddMenuItem(menuItems, strings.ProjectExplorer_OpenFileLocationContextMenu_Header, _behavior.OpenFileLocationCommand, this, GetIcon(OpenFileLocationUri), position: OpenFileLocationMenuPosition);
        }

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            base.AddMenuItems(menuItems);
            AddOpenFileLocation(menuItems);
        }

        protected override DrawingImage GetIcon()
        {
            // A model-supplied icon takes priority; when the lookup for Model.IconUri yields null,
            // an image is derived from the file path instead.
            return base.GetIcon(Model.IconUri) ?? IconTools.GetDrawingImageForFile(Path);
        }

        /// <summary>
        /// With no parent node of the expected type, the drop is refused.
        /// </summary>
        public override bool CanAcceptDrop(ProjectItemViewModelBase draggedObject)
            => (Parent as ProjectItemViewModelBase)?.CanAcceptDrop(draggedObject) ?? false;

        public override async Task AcceptDrop(IEnumerable<ProjectItemViewModelBase> droppedObjects)
        {
            await (Parent as ProjectItemViewModelBase)?.AcceptDrop(droppedObjects);
        }

        private void SetAsDistinctIfEntryPoint()
        {
            // The comparison uses == true, so a missing project, missing entry point or null
            // comparison result all count as not distinct; for example, a node whose Path matches
            // the DefaultEntryPoint location becomes distinct.
            IsDistinct = _projectService?.CurrentProject?.DefaultEntryPoint?.Location.IsPathEqual(Path) == true;
        }
    }
}
