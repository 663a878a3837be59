/*
 * Groups the services that object node view models need into one constructor argument. Every
 * service is stored once and exposed as a get-only property. Derived nodes such as ScreenViewModel
 * take this object and pass it to their base class.
 */
using System.IO.Abstractions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class ObjectNodeViewModelServices
    {
        /// <summary>
        /// Each argument is stored as given. Every node built with this object shares these same
        /// instances.
        /// </summary>
        public ObjectNodeViewModelServices(IObjectBrowserShellService browserService,
            IObjectBrowserPublishService objectBrowserPublishService,
            IResourceIconsService resourceIconsService,
            IApplicationStateService stateService,
            IDispatcherService dispatcherService,
            IFileSystem fileSystem,
            IObjectBrowserSourceControlUiService sourceControlUiService,
            IActivityQueryServiceProxy activityQueryServiceProxy)
        {
            BrowserService = browserService;
            ObjectBrowserPublishService = objectBrowserPublishService;
            ResourceIconsService = resourceIconsService;
            StateService = stateService;
            DispatcherService = dispatcherService;
            FileSystem = fileSystem;
            SourceControlUiService = sourceControlUiService;
            ActivityQueryServiceProxy = activityQueryServiceProxy;
        }

        /// <summary>
        /// ScreenViewModel uses this to compare a node's source with the machine source when it
        /// picks a tooltip.
        /// </summary>
        public IObjectBrowserShellService BrowserService { get; }
        public IDispatcherService DispatcherService { get; }
        public IFileSystem FileSystem { get; }
        public IObjectBrowserPublishService ObjectBrowserPublishService { get; }
        public IResourceIconsService ResourceIconsService { get; }
        public IObjectBrowserSourceControlUiService SourceControlUiService { get; }
        public IApplicationStateService StateService { get; }
        public IActivityQueryServiceProxy ActivityQueryServiceProxy { get; }
    }
}
