/*
 * Defines a data manager section that adds no behavior of its own: it passes the literal title
 * "Files" and the "ResourcesSectionIcon" key to the base section.
 */
using System;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Business.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.DataManager;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManagerV2.ViewModels.Files
{
    public sealed class FilesSectionViewModel : BaseDataManagerSectionViewModel
    {
        public FilesSectionViewModel(
            Func<IDataManagerViewModelV2> parent,
            IDataManagerService dataManagerService,
            IDispatcherService dispatcherService,
            ICommandFactory commandFactory,
            IDataManagerMenuProviderV2 dataManagerMenuProvider)
            : base(parent, dataManagerService, dispatcherService, commandFactory, dataManagerMenuProvider, "Files", "ResourcesSectionIcon")
        {
        }

        /// <summary>
        /// Delegate factory signature: callers supply only the parent accessor, and the other
        /// constructor parameters come from elsewhere.
        /// </summary>
        public delegate FilesSectionViewModel Factory(Func<IDataManagerViewModelV2> parent);
    }
}
