/*
 * Groups the dependencies that object tree view models need into one constructor argument. The
 * constructor stores each argument in a matching get-only property, so the set is fixed once
 * built. No argument is checked for null; nulls pass through to whoever reads the property. The
 * local and machine variants derive from it, adding a typed UI service and otherwise forwarding
 * their arguments here.
 */
using System;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class ObjectTreeViewModelServices
    {
        /// <summary>
        /// The object browser UI service parameter takes the general interface, so derived bundles
        /// can pass their local or machine UI service here.
        /// </summary>
        public ObjectTreeViewModelServices(IObjectBrowserChildrenFactory objectBrowserChildrenFactory,
            IObjectBrowserShellService browserService,
            IObjectBrowserDialogService objectBrowserDialogService,
            ICommandFactory commandFactory,
            IDispatcherService dispatcherService,
            IFirstTimeHelpService firstTimeHelpService,
            IObjectBrowserUiService objectBrowserUiService,
            IObjectBrowserFileSystemService obFileSystemService,
            IObjectBrowserCopyPasteUiService objectBrowserCopyPasteUiService,
            IObjectBrowserDeleteUiService objectBrowserDeleteUiService,
            IObjectBrowserDeleteMultiUiService objectBrowserDeleteMultiUiService,
            IApplicationStateService stateService,
            Func<IObjectBrowserChildrenFactory, Models.ObjectModel, NodeModels.IObjectNodeModel, NodeModels.IObjectNodeModel> objectNodeModelFactory,
            ObjectTreeCopyPasteHandler.Factory copyPasteHandlerFactory,
            NodeViewModelFactories viewModelFactories)
        {
            ObjectBrowserChildrenFactory = objectBrowserChildrenFactory;
            BrowserService = browserService;
            DialogService = objectBrowserDialogService;
            CommandFactory = commandFactory;
            DispatcherService = dispatcherService;
            FirstTimeHelpService = firstTimeHelpService;
            ObjectBrowserUiService = objectBrowserUiService;
            FileSystemService = obFileSystemService;
            ObjectBrowserCopyPasteUiService = objectBrowserCopyPasteUiService;
            ObjectBrowserDeleteUiService = objectBrowserDeleteUiService;
            ObjectBrowserDeleteMultiUiService = objectBrowserDeleteMultiUiService;
            StateService = stateService;
            NodeModelFactory = objectNodeModelFactory;
            CopyPasteHandlerFactory = copyPasteHandlerFactory;
            ViewModelFactories = viewModelFactories;
        }

        public IObjectBrowserChildrenFactory ObjectBrowserChildrenFactory { get; }

        public IObjectBrowserShellService BrowserService { get; }

        public IObjectBrowserDialogService DialogService { get; }

        public ICommandFactory CommandFactory { get; }

        public IDispatcherService DispatcherService { get; }

        public IFirstTimeHelpService FirstTimeHelpService { get; }

        public IObjectBrowserUiService ObjectBrowserUiService { get; }

        public IObjectBrowserFileSystemService FileSystemService { get; }

        public IObjectBrowserCopyPasteUiService ObjectBrowserCopyPasteUiService { get; }

        public IObjectBrowserDeleteUiService ObjectBrowserDeleteUiService { get; }

        public IObjectBrowserDeleteMultiUiService ObjectBrowserDeleteMultiUiService { get; }

        public IApplicationStateService StateService { get; }

        /// <summary>
        /// Builds an IObjectNodeModel from a children factory, an ObjectModel and an
        /// IObjectNodeModel. Tree view models call it through this bundle.
        /// </summary>
        public Func<IObjectBrowserChildrenFactory, Models.ObjectModel, NodeModels.IObjectNodeModel, NodeModels.IObjectNodeModel> NodeModelFactory { get; }

        /// <summary>
        /// Factory delegate for copy-paste handlers, kept here so tree view models do not need a
        /// separate constructor argument for it.
        /// </summary>
        public ObjectTreeCopyPasteHandler.Factory CopyPasteHandlerFactory { get; }

        public NodeViewModelFactories ViewModelFactories { get; }
    }
}
