/*
 * Root node for the workspace section. It tracks the id of the loaded workflow, reports whether a
 * workspace is loaded, and builds its context menu from that id.
 */
using System.Collections.ObjectModel;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using NuGet.Packaging;
using UiPath.Studio.Plugin.Workflow.DataManager.Interfaces;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;

namespace UiPath.Studio.Plugin.Workflow.DataManager.ViewModels
{
    internal class DataManagerWorkspaceNodeViewModel: DataManagerRootNodeViewModel
    {
        private readonly IDataManagerMenuProvider _menuProvider;

        private string _workflowId;
        public string WorkflowId 
        {
            get => _workflowId; 
            set
            {
                // IsWorkspaceLoaded depends on the id, so its change notice is raised only when
                // SetIfChanged returns true. For example, going from null to "a" raises both
                // notices, while setting "a" again raises neither.
                if (SetIfChanged(value, ref _workflowId, nameof(WorkflowId)))
                {
                    OnPropertyChanged(nameof(IsWorkspaceLoaded));
                }
            }
        }

        /// <summary>
        /// A workspace counts as loaded for any non-null id.
        /// </summary>
        public bool IsWorkspaceLoaded => _workflowId != null;

        public DataManagerWorkspaceNodeViewModel(IDataManagerMenuProvider menuProvider, IOwnable<DataManagerItemModel> owner, string  name) : base(owner, name)
        {
            _menuProvider = menuProvider;
        }

        protected override void AddMenuItems(ObservableCollection<IContextMenuItemViewModel> menuItems)
        {
            // The menu is built from the current id, which is null while no workspace is loaded.
            menuItems.AddRange(_menuProvider.GetWorkspaceMenuItems(_workflowId));
        }
    }
}
