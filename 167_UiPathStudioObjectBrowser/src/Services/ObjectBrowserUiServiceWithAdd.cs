/*
 * Specializes the base object browser UI service only by implementing IAddCommandCapable. It
 * passes every dependency straight to the base constructor and exposes, as AddCommand, the add
 * command that the base built during construction.
 */
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.PackageExplorer.Core.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.ObjectBrowser.Services
{
    public class ObjectBrowserUiServiceWithAdd : ObjectBrowserUiServiceBase, IAddCommandCapable
    {
        /// <summary>
        /// Adds no setup of its own. The base constructor has already assigned every field and
        /// created _addCommand, so AddCommand is usable once construction completes.
        /// </summary>
        public ObjectBrowserUiServiceWithAdd(IObjectBrowserShellService browserService,
                                             IObjectBrowserDialogService objectBrowserDialogService,
                                             ICommandFactory commandFactory,
                                             Services.FindReferences.IFindObjectReferencesUiService findObjectReferencesUiService,
                                             IResourceIconsService resourceIconsService,
                                             IApplicationStateService stateService,
                                             IOpenPackageManagerService openPackageManagerService) : base(browserService,
                                                                                                          objectBrowserDialogService,
                                                                                                          commandFactory,
                                                                                                          findObjectReferencesUiService,
                                                                                                          resourceIconsService,
                                                                                                          stateService,
                                                                                                          openPackageManagerService)
        {
        }

        /// <summary>
        /// Returns the same command instance on every read. Executing it with a node adds the last
        /// child type that the node's children factory offers, and its CanExecute follows the
        /// dialog service's CanAdd for that node.
        /// </summary>
        public IAsyncCommand<App.Desktop.TreeNodes.TreeNodeViewModel<NodeModels.INodeModel>> AddCommand
        {
            get
            {
                return _addCommand;
            }
        }
    }
}
