/*
 * Tool window that hosts a ResourcesPanel bound to the given view model. It starts minimized on
 * the right, takes its title from localized strings, and has no icon when the icon service is
 * null.
 */
using System.Windows;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Orchestrator.Cloud.ViewModels;
using UiPath.Studio.Orchestrator.LocalizationResources;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Orchestrator.Cloud.Views
{
    class ResourcesViewer : ToolWindowBase, IResourcesViewer
    {
        public ResourcesViewer(ICloudViewModel viewModel, IResourceIconsService resourceIconsService)
             :base()
        {
            SetInitialState(LayoutType.Right, ToolWindowState.CreateRightMinimized());

            WindowContent = new ResourcesPanel();
            WindowContent.DataContext = viewModel;

            ViewModel = viewModel;
            IconBrush = resourceIconsService?.GetBrushFromKey("ResourcesPanelIcon");
        }

        public override string DisplayName => strings.Orchestrator_Resources;
        public ICloudViewModel ViewModel { get; }
    }
}
