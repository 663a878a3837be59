/*
 * Shared base for file and folder nodes in the project tree. It exposes the on-disk path and
 * routes rename, delete and open actions through an injected behavior. Delete and Rename run the
 * behavior's commands only when CanExecute allows. Icon and label opacity come from the model and
 * are applied only when it returns a value; otherwise the previous opacity stays. The context menu
 * is built as the subclass's open entry, then rename, then delete, then any actions the model
 * contributes. Explicit interface members expose selection, children and refresh to code that
 * works only through IFileSystemProjectItemViewModel.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Shell.ViewModels.Project.Behaviors;
using UiPath.Studio.Shell.LocalizationResources;
using UiPath.Studio.Contracts.Desktop;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Timers;
using UiPath.Studio.Contracts;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Collections;

namespace UiPath.Studio.Shell.ViewModels.Project
{
    internal abstract class FileSystemProjectItemViewModelBase : ProjectItemViewModelBase, IFileSystemProjectItemViewModel
    {
        /// <summary>
        /// Icon keys resolved through GetIcon; the two protected ones are reused by subclasses, for
        /// example folders show OpenFileLocationUri on their Open entry.
        /// </summary>
        protected const string OpenImageUri = "OpenIcon";
        protected const string OpenFileLocationUri = "OpenFolderIcon";
        private const string RenameImageUri = "MoveFileIcon";
        private const string DeleteImageUri = "StudioDeleteIcon";

        private readonly IFileSystemProjectItemBehavior _behavior;

        protected FileSystemProjectItemViewModelBase(
            ProjectItemViewModelBase parent,
            ProjectItemBase item,
            IFileSystemProjectItemBehavior behavior,
            IResourceIconsService resourceIconsService,
            IProjectService projectService)
            : base(parent, item, projectService, resourceIconsService: resourceIconsService)
        {
            _behavior = behavior;
            // Runs after the base constructor has set Model, and before any subclass constructor
            // body, so subclasses start with a model that has already been notified.
            Model.OnCreated(projectService);
        }

        public ICommand RenameCommand
        {
            get { return _behavior.RenameCommand; }
        }

        /// <summary>
        /// Read from the model on each access, so it follows the model's current Location rather
        /// than a cached value.
        /// </summary>
        public string Path => Model.Location;

        public override void Delete()
        {
            if (!_behavior.DeleteCommand.CanExecute(this))
            {
                return;
            }
            _behavior.DeleteCommand.Execute(this);
        }

        public override void Rename()
        {
            if (!_behavior.RenameCommand.CanExecute(this))
            {
                return;
            }
            _behavior.RenameCommand.Execute(this);
        }

        public override Task UpdateIconAsync()
        {
            var iconOpacity = this.Model.GetIconOpacity(_projectService);
            if (iconOpacity.HasValue) IconOpacity = iconOpacity.Value;
            // Opacity is updated before the base icon refresh runs, so that refresh sees the new
            // value.
            return base.UpdateIconAsync();
        }

        public override Task UpdateDisplayNameOpacity()
        {
            var displayNameOpacity = this.Model.GetDisplayNameOpacity(_projectService);
            if (displayNameOpacity.HasValue) DisplayNameOpacity = displayNameOpacity.Value;
            // No asynchronous work is needed, so a completed task is returned.
            return Task.CompletedTask;
        }

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            AddOpenMenuItem(menuItems);
            AddMenuItem(menuItems, strings.ProjectExplorer_RenameContextMenu_Header, _behavior.RenameCommand, this, GetIcon(RenameImageUri));
            AddMenuItem(menuItems, strings.ProjectExplorer_DeleteContextMenu_Header, _behavior.DeleteCommand, this, GetIcon(DeleteImageUri));
            // Model-specific actions come last, after the fixed open, rename and delete entries.
            Model.AddActions(_projectService, menuItems);
        }

        protected abstract void AddOpenMenuItem(ObservableCollection<IContextMenuItemViewModel> menuItems);

        bool IFileSystemProjectItemViewModel.IsSelected
        {
            get { return IsSelected; }
            set { IsSelected = value; }
        }

        ExtendedObservableCollection<TreeNodeViewModel<IProjectItem>> IFileSystemProjectItemViewModel.Children => Children;

        /// <summary>
        /// Forwards to the base EnsureRefresh, so callers holding only the interface can trigger a
        /// refresh; the file behavior does this after finding a file missing.
        /// </summary>
        void IFileSystemProjectItemViewModel.EnsureRefresh() => base.EnsureRefresh();
    }
}
