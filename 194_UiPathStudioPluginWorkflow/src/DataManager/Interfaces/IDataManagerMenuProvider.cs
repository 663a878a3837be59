/*
 * Declares how the data manager gets context-menu entries for each kind of node it shows: saved
 * values, resources, a workflow's workspace, activity resources and variables. Every getter
 * returns menu item view models except the last one.
 */
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.Ribbon.Controls;
using UiPath.Studio.App.Desktop.ContextMenu;
using UiPath.Studio.Plugin.Workflow.DataManager.ItemModels;
using UiPath.Studio.Plugin.Workflow.DataManager.ViewModels;
using UiPath.Studio.Plugin.Workflow.Resources.ProjectResources;

namespace UiPath.Studio.Plugin.Workflow.DataManager.Interfaces
{
    public interface IDataManagerMenuProvider
    {   
        IEnumerable<IContextMenuItemViewModel> GetSaveForLaterMenuItems(DataManagerSavedValueItemModel item);

        IEnumerable<IContextMenuItemViewModel> GetMenuItems(DataManagerResourcesItemModel item);

        IEnumerable<IContextMenuItemViewModel> GetWorkspaceMenuItems(string workflowId);

        IEnumerable<IContextMenuItemViewModel> GetActivityResourceMenuItems(DataManagerActivityResourceNodeViewModel item);

        /// <summary>
        /// Unlike the other getters, this returns a single entry rather than a sequence.
        /// </summary>
        IContextMenuItemViewModel GetVariableMenuItem(DataManagerVariableItemModel item);

        /// <summary>
        /// Returns a built ribbon-library ContextMenu instead of view models, made from the given
        /// action factories for one workflow.
        /// </summary>
        ContextMenu BuildResourceNewActionsContextMenu(string workflowId, IEnumerable<ProjectResourceActionFactory> factories);
    
    }
}
