/*
 * Defines the service bundle for the local object browser tree. It passes every dependency through
 * to ObjectTreeViewModelServices unchanged. It also keeps the UI service under its more specific
 * local type. Its children factory parameter is narrowed to ISkipingObjectBrowserChildrenFactory,
 * so only that kind of factory can be supplied. Code that holds this class by its own type, such
 * as ObjectTreeViewModelWithAdd, reads the local UI service without a cast.
 */
using System;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class ObjectTreeViewModelLocalServices : ObjectTreeViewModelServices
    {

        public ObjectTreeViewModelLocalServices(ISkipingObjectBrowserChildrenFactory objectBrowserChildrenFactory,
            IObjectBrowserShellService browserService,
            IObjectBrowserDialogService objectBrowserDialogService,
            ICommandFactory commandFactory,
            IDispatcherService dispatcherService,
            IFirstTimeHelpService firstTimeHelpService,
            ILocalObjectBrowserUiService objectBrowserUiService,
            IObjectBrowserFileSystemService obFileSystemService,
            IObjectBrowserCopyPasteUiService objectBrowserCopyPasteUiService,
            IObjectBrowserDeleteUiService objectBrowserDeleteUiService,
            IObjectBrowserDeleteMultiUiService objectBrowserDeleteMultiUiService, IApplicationStateService stateService,
            Func<IObjectBrowserChildrenFactory, Models.ObjectModel, NodeModels.IObjectNodeModel, NodeModels.IObjectNodeModel> objectNodeModelFactory,
            ObjectTreeCopyPasteHandler.Factory copyPasteHandlerFactory,
            NodeViewModelFactories viewModelFactories) : base(
                objectBrowserChildrenFactory,
                browserService,
                objectBrowserDialogService,
                commandFactory,
                dispatcherService,
                firstTimeHelpService,
                objectBrowserUiService,
                obFileSystemService,
                objectBrowserCopyPasteUiService,
                objectBrowserDeleteUiService,
                objectBrowserDeleteMultiUiService, stateService, objectNodeModelFactory, copyPasteHandlerFactory, viewModelFactories)
        {
            // The same object is stored here and in the base property. Only the static type
            // differs.
            ObjectBrowserUiService = objectBrowserUiService;
        }

        /// <summary>
        /// Hides the base property. Callers typed as ObjectTreeViewModelServices still see the base
        /// IObjectBrowserUiService property.
        /// </summary>
        public new ILocalObjectBrowserUiService ObjectBrowserUiService { get; }
    }
}
