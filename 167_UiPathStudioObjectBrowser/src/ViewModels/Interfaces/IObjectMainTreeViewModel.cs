/*
 * Extends the object tree view model with asynchronous focusing of a node by object reference,
 * with an optional source id that defaults to null, and a request to skip one project refresh.
 */
namespace UiPath.Studio.ObjectBrowser.ViewModels.Interfaces
{
    using System.Threading.Tasks;
    using Contracts.Desktop.Trees;
    using Contracts.MVVM.ViewModel;
    using Contracts.Search;
    using Contracts.State;
    using Models;
    using Studio.ObjectBrowser.Services.Interfaces;
    using App.Desktop.Trees;
    using Studio.ObjectBrowser.NodeModels;

    public interface IObjectMainTreeViewModel : IObjectTreeViewModel, IObjectBrowserTreeCommon
    {
        Task FocusObjectTreeNode(string objectReference, string sourceId = null);

        void IgnoreOneProjectRefresh();
    }
}
