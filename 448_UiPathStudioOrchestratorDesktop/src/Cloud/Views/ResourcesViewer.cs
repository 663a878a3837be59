/*
 * Hosts the resources panel as a tool window that starts in the right pane, binding a new
 * ResourcesPanel to the given ICloudViewModel and exposing that view model. The icon brush stays
 * null when no icon service is passed.
 */
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Orchestrator.Desktop.Cloud.ViewModels;
using UiPath.Studio.Orchestrator.Desktop.LocalizationResources;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.Orchestrator.Desktop.Cloud.Views
{
    internal sealed class ResourcesViewer : ToolWindowBase, IResourcesViewer
    {
        public ResourcesViewer(ICloudViewModel viewModel, IResourceIconsService resourceIconsService)
        {
            SetInitialState(LayoutType.RightPane);
            WindowContent = new ResourcesPanel();
            WindowContent.DataContext = viewModel;
            ViewModel = viewModel;
            IconBrush = resourceIconsService?.GetBrushFromKey("ResourcesPanelIcon");
        }

        public override string DisplayName => strings.Orchestrator_Resources;

        public ICloudViewModel ViewModel { get; }
    }
}
