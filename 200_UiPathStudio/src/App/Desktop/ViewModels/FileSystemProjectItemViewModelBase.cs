/*
 * Shared base for file and folder nodes in the project explorer. It exposes the model's Location
 * as Path and routes Delete and Rename through the behavior's commands, doing nothing when
 * CanExecute is false. The context menu is built in a fixed order: the subclass's Open entry, then
 * Rename, Delete and finally the actions the model contributes. Icon and display-name opacity come
 * from the model, given the project service, and are applied only when the model returns a value.
 * The constructor calls Model.OnCreated before any derived constructor body runs.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.ViewModels
{
    public abstract class FileSystemProjectItemViewModelBase : ProjectItemViewModelBase, IFileSystemProjectItemViewModel
    {
        /// <summary>
        /// Resource keys handed to GetIcon; the protected ones are shared with derived classes, and
        /// the folder node uses OpenFileLocationUri for its own Open entry.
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
            // Because this runs in the base constructor, derived fields such as their behaviors
            // are not yet assigned at this point.
            Model.OnCreated(projectService);
        }

        public ICommand RenameCommand => _behavior.RenameCommand;

        public string Path => Model.Location;

        /// <summary>
        /// Each subclass supplies its own Open entry, which AddMenuItems always places first.
        /// </summary>
        protected abstract void AddOpenMenuItem(ObservableCollection<IContextMenuItemViewModel> menuItems);

        public override void Delete()
        {
            if (!_behavior.DeleteCommand.CanExecute(this))
                return;

            _behavior.DeleteCommand.Execute(this);
        }

        public override void Rename()
        {
            if (!_behavior.RenameCommand.CanExecute(this))
                return;

            _behavior.RenameCommand.Execute(this);
        }

        /// <summary>
        /// A null opacity from the model keeps the current IconOpacity; the base icon update still
        /// runs in either case.
        /// </summary>
        public override Task UpdateIconAsync()
        {
            var iconOpacity = Model.GetIconOpacity(_projectService);
            if (iconOpacity.HasValue)
            {
                IconOpacity = iconOpacity.Value;
            }

            return base.UpdateIconAsync();
        }

        /// <summary>
        /// Same rule as the icon: null leaves DisplayNameOpacity unchanged, and no asynchronous
        /// work is done.
        /// </summary>
        public override Task UpdateDisplayNameOpacity()
        {
            var opacity = Model.GetDisplayNameOpacity(_projectService);
            if (opacity != null)
            {
                DisplayNameOpacity = opacity.Value;
            }
            return Task.CompletedTask;
        }

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            AddOpenMenuItem(menuItems);
            AddMenuItem(menuItems, LocalizationResources.strings.ProjectExplorer_RenameContextMenu_Header, _behavior.RenameCommand, this, GetIcon(RenameImageUri));
            AddMenuItem(menuItems, LocalizationResources.strings.ProjectExplorer_DeleteContextMenu_Header, _behavior.DeleteCommand, this, GetIcon(DeleteImageUri));

            // Model-specific actions are appended after the three common entries.
            Model.AddActions(_projectService, menuItems);
        }
    }
}
