/*
 * Defines a data manager section with no logic of its own, titled by the localized resources label
 * with the "ResourcesPanelIcon" key; listing, menus and updates all come from the base section.
 */
using System;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Business.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.DataManager;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManagerV2.ViewModels.Resources
{
    public sealed class ResourcesSectionViewModel : BaseDataManagerSectionViewModel
    {
        public ResourcesSectionViewModel(
            Func<IDataManagerViewModelV2> parent,
            IDataManagerService dataManagerService,
            IDispatcherService dispatcherService,
            ICommandFactory commandFactory,
            IDataManagerMenuProviderV2 dataManagerMenuProvider)
            : base(parent, dataManagerService, dispatcherService, commandFactory, dataManagerMenuProvider, strings.DataManager_ResourcesLabel, "ResourcesPanelIcon")
        {
        }

        /// <summary>
        /// Delegate factory signature: callers pass just the parent accessor.
        /// </summary>
        public delegate ResourcesSectionViewModel Factory(Func<IDataManagerViewModelV2> parent);
    }
}
