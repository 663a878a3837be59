namespace UiPath.Studio.ObjectBrowser.ViewModels.Interfaces
{
    using System.Threading.Tasks;
    using Studio.App.Desktop.TreeNodes;
    using Studio.ObjectBrowser.NodeModels;

    /// <summary>
    /// Editor lifecycle. Initialize must succeed before Save or Cancel are used.
    /// </summary>
    public interface IObjectEditor
    {
        /// <summary>
        /// Initializes the editor.
        /// </summary>
        /// <returns>true for a successful initialization, false otherwise</returns>
        Task<bool> Initialize();

        Task Save();

        void Focus(TreeNodeViewModel<INodeModel> item);

        Task Cancel();
    }
}
