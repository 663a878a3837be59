/*
 * Fulfils the content service contract while doing nothing: registration and removal complete at
 * once, and toolbar and focus calls are ignored.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.AutopilotPanel;
using UiPath.Studio.Plugin.Workflow.Shared.WebViewPanel;

namespace UiPath.Studio.WebViewPanels.Services;

internal sealed class WebViewPanelContentServiceNoOp : IWebViewPanelContentService
{
    public Task RegisterContent(FrameworkElement content, IPanelCardViewModel cardViewModel, Func<Task> cardAction = null)
    {
        return Task.CompletedTask;
    }

    public Task RemoveContent(string id)
    {
        return Task.CompletedTask;
    }

    public void AddToolbarButton(ButtonDescription button)
    {
    }

    public void FocusPanel()
    {
    }
}
