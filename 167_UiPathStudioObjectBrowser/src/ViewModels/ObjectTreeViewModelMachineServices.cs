/*
 * Defines the service bundle for the machine object browser tree. It forwards every dependency to
 * ObjectTreeViewModelServices as given. It also exposes the UI service as
 * IMachineObjectBrowserUiService, so code using this type can reach machine-specific members
 * without a cast. Unlike the local bundle, it accepts any IObjectBrowserChildrenFactory.
 */
using System;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.ObjectBrowser.Interfaces;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class ObjectTreeViewModelMachineServices : ObjectTreeViewModelServices
    {

        public ObjectTreeViewModelMachineServices(IObjectBrowserChildrenFactory objectBrowserChildrenFactory,
            IObjectBrowserShellService browserService,
            IObjectBrowserDialogService objectBrowserDialogService,
            ICommandFactory commandFactory,
            IDispatcherService dispatcherService,
            IFirstTimeHelpService firstTimeHelpService,
            IMachineObjectBrowserUiService objectBrowserUiService,
            IObjectBrowserFileSystemService obFileSystemService,
            IObjectBrowserCopyPasteUiService objectBrowserCopyPasteUiService,
            IObjectBrowserDeleteUiService objectBrowserDeleteUiService,
            IObjectBrowserDeleteMultiUiService objectBrowserDeleteMultiUiService,
            IApplicationStateService stateService,
            Func<IObjectBrowserChildrenFactory, Models.ObjectModel, NodeModels.IObjectNodeModel, NodeModels.IObjectNodeModel> objectNodeModelFactory,
            ObjectTreeCopyPasteHandler.Factory copyPasteHandlerFactory,
            NodeViewModelFactories viewModelFactories)
            : base(objectBrowserChildrenFactory,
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
            // The same instance that was handed to the base constructor. The two properties differ
            // only in declared type.
            ObjectBrowserUiService = objectBrowserUiService;
        }

        /// <summary>
        /// The new modifier hides the base property. Which property a caller reads depends on the
        /// static type of its reference.
        /// </summary>
        public new IMachineObjectBrowserUiService ObjectBrowserUiService { get; }
    }
}
