/*
 * Declares the dialogs run on object tree nodes: adding a typed child or an app-and-screen pair
 * under a parent, editing, indicating, recording, highlighting and editing content. Most actions
 * have a synchronous Accepts or Can check that callers can query before starting the asynchronous
 * operation.
 */
namespace UiPath.Studio.ObjectBrowser.Services
{
    using System.Threading.Tasks;
    using UiPath.Studio.App.Desktop.TreeNodes;
    using UiPath.Studio.ObjectBrowser.NodeModels;

    public interface IObjectBrowserDialogService
    {
        Task Add(TreeNodeViewModel<INodeModel> parent, string type);
        Task AddAppAndScreen(TreeNodeViewModel<INodeModel> parent);
        bool CanAdd(TreeNodeViewModel<INodeModel> parent);
        bool AcceptsAdd(TreeNodeViewModel<INodeModel> item);
        bool CanEdit(TreeNodeViewModel<INodeModel> item);
        Task Edit(TreeNodeViewModel<INodeModel> item);
        bool AcceptsEdit(TreeNodeViewModel<INodeModel> item);
        bool AcceptsIndicate(TreeNodeViewModel<INodeModel> item);
        bool AcceptsRecord(TreeNodeViewModel<INodeModel> item);
        /// <summary>
        /// Indicate, Record and EditContent return a nullable bool, so null is a possible result
        /// besides true and false.
        /// </summary>
        Task<bool?> Indicate(TreeNodeViewModel<INodeModel> item);
        Task<bool?> Record(TreeNodeViewModel<INodeModel> item, string selectionName);
        bool AcceptsHighlight(TreeNodeViewModel<INodeModel> item);
        Task Highlight(TreeNodeViewModel<INodeModel> item);
        bool AcceptsEditContent(TreeNodeViewModel<INodeModel> item);
        Task<bool?> EditContent(TreeNodeViewModel<INodeModel> item);
    }
}
