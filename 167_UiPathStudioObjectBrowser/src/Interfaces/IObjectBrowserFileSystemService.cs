/*
 * Deletes object browser tree nodes singly or as a group, pairing each delete operation with a
 * can-delete check and with a factory that wraps it in a task command.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser.Interfaces
{
    public interface IObjectBrowserFileSystemService
    {
        bool CanDelete(TreeNodeViewModel<INodeModel> item);

        bool CanMultiDelete(IEnumerable<TreeNodeViewModel<INodeModel>> items);

        /// <summary>
        /// showDeleteDialog defaults to true when a caller omits it.
        /// </summary>
        Task DeleteAsync(TreeNodeViewModel<INodeModel> item, bool showDeleteDialog = true);

        Task MultiDeleteAsync(IEnumerable<TreeNodeViewModel<INodeModel>> items);

        TaskCommand CreateDeleteCommand(TreeNodeViewModel<INodeModel> item);

        TaskCommand CreateMultiDeleteCommand(IEnumerable<TreeNodeViewModel<INodeModel>> items);
    }
}
