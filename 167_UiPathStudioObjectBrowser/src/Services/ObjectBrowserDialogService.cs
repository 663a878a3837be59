/*
 * Routes the object browser's tree-node commands to dialogs and shell services, and answers
 * whether each command applies to a node. The Accepts checks look only at the node, and the Can
 * checks also require the application state to allow edits. Add, Edit and AddAppAndScreen share
 * one flow: the factory builds a view model, it is initialized, the modal window is shown, then
 * the edit is either cancelled or saved and the node is refreshed and focused. Indicate, Record
 * and EditContent delegate the dialog to the shell service and refresh the node only when that
 * dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Platform.Interfaces;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.ViewModels;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;
using UiPath.Studio.ObjectBrowser.Views;
using UiPath.Studio.ObjectBrowser.Views.Dialogs;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserDialogService : IObjectBrowserDialogService
    {
        private readonly IApplicationStateService _stateService;
        private readonly IObjectBrowserDialogViewModelFactory _viewModelFactory;
        private readonly IWindowFactory _windowFactory;
        private readonly IObjectBrowserShellService _browserService;
        private readonly IObjectBrowserDesignerRefreshService _objectBrowserDesignerRefreshService;

        public ObjectBrowserDialogService(
            IApplicationStateService stateService,
            IObjectBrowserDialogViewModelFactory viewModelFactory,
            IWindowFactory windowFactory,
            IObjectBrowserShellService browserService,
            IObjectBrowserDesignerRefreshService objectBrowserDesignerRefreshService
            )
        {
            _stateService = stateService;
            _viewModelFactory = viewModelFactory;
            _windowFactory = windowFactory;
            _browserService = browserService;
            _objectBrowserDesignerRefreshService = objectBrowserDesignerRefreshService;
        }

        /// <summary>
        /// The type string is captured in a lambda so the factory call matches the single-argument
        /// delegate that GenericShowDialog expects.
        /// </summary>
        public async Task Add(TreeNodeViewModel<INodeModel> parent, string type)
        {
            await GenericShowDialog<EditObjectViewModelBase, AddOrEditWindow>(parent, p => _viewModelFactory.GetAddViewModel(p, type));
        }

        public async Task AddAppAndScreen(TreeNodeViewModel<INodeModel> parent)
        {
            await GenericShowDialog<AddAppAndScreenViewModel, AddAppAndScreenWizard>(parent, _viewModelFactory.GetAddAppAndScreenViewModel);
        }

        public async Task Edit(TreeNodeViewModel<INodeModel> item)
        {
            await GenericShowDialog<EditObjectViewModelBase, AddOrEditWindow>(item, _viewModelFactory.GetEditViewModel);
        }

        /// <summary>
        /// AcceptsAdd on its own ignores the global edit permission; this adds it, so a valid
        /// parent still reports false while editing is disallowed.
        /// </summary>
        public bool CanAdd(TreeNodeViewModel<INodeModel> parent)
        {
            return AcceptsAdd(parent) && _stateService.AllowEditOperations;
        }

        /// <summary>
        /// Node types under which Add is offered, matched by exact, case-sensitive string
        /// comparison; for example "Screen" is accepted and "LibraryCollection" is not.
        /// </summary>
        private static readonly HashSet<string> AddableTypes = new()
        {
            "Library",
            "App",
            "AppVersion",
            "Screen",
            "Element"
        };

        /// <summary>
        /// Returns false when the node model cannot be resolved, is read-only, or its type is not
        /// in AddableTypes.
        /// </summary>
        public bool AcceptsAdd(TreeNodeViewModel<INodeModel> item)
        {
            var (result, node) = item.GetObjectNodeModel();
            return result
                && !node.IsReadOnly
                && AddableTypes.Contains(node.Type);
        }

        public bool CanEdit(TreeNodeViewModel<INodeModel> item)
        {
            return AcceptsEdit(item) && _stateService.AllowEditOperations;
        }

        /// <summary>
        /// Unlike AcceptsAdd, there is no allow-list: any resolved, writable node qualifies unless
        /// its type is "Library" or "LibraryCollection".
        /// </summary>
        public bool AcceptsEdit(TreeNodeViewModel<INodeModel> item)
        {
            var (result, node) = item.GetObjectNodeModel();
            return result
                && !node.IsReadOnly
                && node.Type != "Library"
                && node.Type != "LibraryCollection";
        }

        /// <summary>
        /// Every early return leaves the tree untouched. A null view model means the factory
        /// produced nothing to show, and a false Initialize aborts before any window opens.
        /// </summary>
        private async Task GenericShowDialog<TModel, TView>(TreeNodeViewModel<INodeModel> item, Func<TreeNodeViewModel<INodeModel>, TModel> getViewModel)
            where TModel : INotifyPropertyChanged, IObjectEditor
            where TView : Window, new()
        {
            var viewModel = getViewModel(item);

            if (viewModel == null)
            {
                return;
            }

            var initValue = await viewModel.Initialize();

            if (!initValue)
            {
                return;
            }

            var dialogResult = _windowFactory.ShowDialog<TView>(viewModel);

            // ShowDialog yields a nullable bool, so a null result (closed without a choice) is
            // handled like false and goes through Cancel.
            if (dialogResult != true)
            {
                await viewModel.Cancel();
                return;
            }

            // Save runs only after an explicit true result. The refresh is awaited before Focus,
            // so Focus always runs after the reload has finished.
            await viewModel.Save();

            // force due to the save, which will need a refresh of the library items
            await item.EnsureRefreshAsync();

            viewModel.Focus(item);
        }

        public bool AcceptsIndicate(TreeNodeViewModel<INodeModel> item)
        {
            var (result, node) = item.GetObjectNodeModel();

            // Indicate is offered only when the shell service reports an object selection for this
            // node's source and model.
            return result && _browserService.HasObjectSelection(node.Source, node.GetObjectModel());
        }

        public bool AcceptsRecord(TreeNodeViewModel<INodeModel> item)
        {
            var(result, node) = item.GetObjectNodeModel();

            return result && _browserService.HasRecordSelection(node.Source, node.GetObjectModel());
        }

        public async Task<bool?> Indicate(TreeNodeViewModel<INodeModel> item)
        {
            var (result, node) = item.GetObjectNodeModel();

            // An unresolved node skips the dialog entirely and the method returns null.
            var dialogResult = result ? await _browserService.ShowObjectSelection(node.Source, node.GetObjectModel()) : null;

            if (dialogResult == true)
            {
                // This refresh is the synchronous EnsureRefresh and is not awaited, unlike the
                // awaited refresh in GenericShowDialog.
                item.EnsureRefresh();
            }

            return dialogResult;
        }

        public bool AcceptsHighlight(TreeNodeViewModel<INodeModel> item)
        {
            var (result, node) = item.GetObjectNodeModel();

            if ( !result )
            {
                return false;
            }

            return _browserService.HasHighlight(node.Source, node.GetObjectModel());
        }

        public async Task Highlight(TreeNodeViewModel<INodeModel> item)
        {
            var (result, node) = item.GetObjectNodeModel();

            if (result)
            {
                await _browserService.ShowHighlight(node.Source, node.GetObjectModel());
            }
        }

        public async Task<bool?> Record(TreeNodeViewModel<INodeModel> item, string selectionName)
        {
            var (result, node) = item.GetObjectNodeModel();

            // Same pattern as Indicate, with selectionName passed through to the recorder.
            var dialogResult = result ? await _browserService.ShowObjectRecorder(node.Source, node.GetObjectModel(), selectionName) : null;

            if (dialogResult == true)
            {
                item.EnsureRefresh();
            }

            return dialogResult;
        }

        public bool AcceptsEditContent(TreeNodeViewModel<INodeModel> item)
        {
            var (result, node) = item.GetObjectNodeModel();

            if (!result)
            {
                return false;
            }

            // Requires exactly one content entry with an editor. With zero or with two or more
            // editable entries this returns false, so EditContent never has to choose among
            // several.
            return _browserService.GetContent(node.Source, node.Reference).Count(a => a.HasEditor) == 1;
        }

        public async Task<bool?> EditContent(TreeNodeViewModel<INodeModel> item)
        {
            var (result, node) = item.GetObjectNodeModel();

            // An unresolved node returns false here rather than null.
            if (!result)
            {
                return false;
            }

            // Uses the async content lookup and takes the first editable entry, which
            // AcceptsEditContent expects to be the only one.
            var content =
                    (await _browserService.GetContentAsync(node.Source, node.Reference))
                    .FirstOrDefault(a => a.HasEditor);

            if (content == null)
            {
                return false;
            }

            var dialogResult =
                await _browserService.ShowContentEditor(node.Source?.Id, node.Reference, content.Name);

            if (dialogResult == true)
            {
                item.EnsureRefresh();
                // After a true result, the tree node and the designer's library content for this
                // reference are both refreshed.
                await _objectBrowserDesignerRefreshService.RefreshLibraryContent(node.Reference);
            }

            return dialogResult;
        }
    }
}
