/*
 * View model for the project root node in the project explorer. It shows the project location as
 * both path and tooltip, and opens that folder when the node is executed or when the user picks
 * the context menu entry. Every drag-and-drop check and drop is handed to the injected drop
 * behavior, with this node as the target. The context menu lists the open-folder entry first,
 * followed by the actions the root item adds itself.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;
using UiPath.Studio.App.Desktop.Utilities;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shared.Interfaces;

namespace UiPath.Studio.Shell.ViewModels.Project
{
    public class RootProjectViewModel : ProjectItemViewModelBase, IFileSystemProjectItemViewModel
    {
        private const string OpenFolderImageUri = "OpenFolderIcon";

        private string _path;
        private readonly IAppLauncherService _appLauncherService;
        private readonly IFileSystemProjectItemDropBehavior _dropBehavior;

        public RootProjectViewModel(RootProjectItem item, IFileSystemProjectItemDropBehavior dropBehavior, IProjectService projectService, IResourceIconsService resourceIconsService, IAppLauncherService appLauncherService)
            : base(null, item, projectService, null, resourceIconsService)
        {
            Path = item.Location;
            _dropBehavior = dropBehavior;
            _appLauncherService = appLauncherService;
            // The command is tagged for analytics under the name OpenProjectFolder.
            OpenProjectFolderCommand = new Command(OpenProjectFolderExecute).WithAnalytics("OpenProjectFolder");
        }

        /// <summary>
        /// Setting the path also updates the tooltip, so hovering shows the full location, and
        /// raises change notification for Path.
        /// </summary>
        public string Path
        {
            get => _path;
            set
            {
                _path = value;
                Tooltip = _path;
                OnPropertyChanged(nameof(Path));
            }
        }

        public ICommand OpenProjectFolderCommand { get; }

        /// <summary>
        /// Executing the root node simply runs the open-folder command.
        /// </summary>
        public override void Execute()
        {
            OpenProjectFolderCommand.Execute(null);
        }

        /// <summary>
        /// Each drop check and drop below passes this node to the drop behavior as the target.
        /// </summary>
        public override bool CanAcceptDropFiles(string[] draggedFiles)
        {
            return _dropBehavior.CanAcceptDropFiles(this, draggedFiles);
        }

        public override Task AcceptDropFiles(string[] droppedFiles, bool allowDuplicates = false)
        {
            return _dropBehavior.AcceptDropFiles(this, droppedFiles, allowDuplicates);
        }

        public override bool CanAcceptDrop(ProjectItemViewModelBase draggedObject)
        {
            return _dropBehavior.CanAcceptDrop(this, draggedObject);
        }

        public override async Task AcceptDrop(IEnumerable<ProjectItemViewModelBase> droppedObjects)
        {
            await _dropBehavior.AcceptDropAsync(this, droppedObjects);
        }

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            AddMenuItem(menuItems, LocalizationResources.strings.ProjectExplorer_OpenProjectFolderContextMenu_Header, OpenProjectFolderCommand, null, GetIcon(OpenFolderImageUri));
            // The root item's own project actions are added after the open-folder entry.
            Model.AddActions(_projectService, menuItems);
        }

        protected override System.Windows.Media.DrawingImage GetIcon()
        {
            // The node's icon comes from the URI on the root item, while the menu entry uses the
            // fixed open-folder icon.
            return GetIcon(Model.IconUri);
        }

        private void OpenProjectFolderExecute()
        {
            // Hands the folder path to the app launcher service.
            _appLauncherService.LaunchProcess(Path);
        }
    }
}
