/*
 * Supplies the Go To Descriptor button for object references in the project references tree and
 * performs that navigation. EnumerateActions yields the button only for ActivityObjectReference
 * items, passing the item as the command parameter. The command runs NavigateToSource, which
 * switches the main object browser view model to the Descriptors tab. It then asks the objects
 * view model to focus the tree node that matches the reference string.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models.Interfaces;
using UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels.Interfaces;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels
{
    public class ObjectReferenceUiService : IObjectReferenceUiService
    {
        /// <summary>
        /// The main view model is fetched through this delegate at navigation time, not captured at
        /// construction.
        /// </summary>
        private readonly Func<IObjectBrowserMainViewModel> _getMainViewModel;
        private readonly IResourceIconsService _resourceIconsService;

        public ObjectReferenceUiService(
            ICommandFactory commandFactory,
            IResourceIconsService resourceIconsService,
            Func<IObjectBrowserMainViewModel> getMainViewModel)
        {
            NavigateToSourceCommand = commandFactory.CreateTaskCommand< ActivityObjectReference>(NavigateToSource);
            _resourceIconsService = resourceIconsService;
            _getMainViewModel = getMainViewModel;
        }

        public TaskCommand<ActivityObjectReference> NavigateToSourceCommand { get; }

        public IEnumerable<ActionControlDescription> EnumerateActions(IProjectReferenceModel item)
        {
            // Every other item type yields no buttons.
            if (!(item is ActivityObjectReference model))
                yield break;

            yield return new ButtonDescription
            {
                Command = NavigateToSourceCommand,
                CommandParameter = model,
                Label = Resources.GoToDescriptor,
                AutomationId = "ObjectBrowser_GoToDescriptor",
                IconBrush = _resourceIconsService.GetBrushFromKey("GoToDescriptorIcon"),
            };
        }

        internal async Task NavigateToSource(ActivityObjectReference model)
        {
            // The delegate runs on each navigation, so the current main view model is used.
            var mainVm = _getMainViewModel();
            mainVm?.SetActiveTab(ObjectBrowserTab.Descriptors);
            await mainVm?.ObjectsViewModel.FocusObjectTreeNode(model.ObjectReference.Reference);
        }
    }
}
