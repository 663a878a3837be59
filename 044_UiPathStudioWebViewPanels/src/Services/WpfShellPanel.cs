/*
 * Shows one fixed WPF element in the shared tool window as its card details view. ShowPanel moves
 * the call onto the dispatcher, forwards headerVisibility unchanged, and completes when that
 * dispatched call does.
 */
using System.Windows;
using UiPath.Studio.WebViewPanels.Interfaces;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.WebViewPanels.Services
{
    internal class WpfShellPanel : IWpfShellPanel
    {
        private readonly IWebViewPanelToolWindow _window;
        private readonly FrameworkElement _element;
        private readonly IDispatcherService _dispatcherService;

        public WpfShellPanel(IDispatcherService dispatcherService, IWebViewPanelToolWindow autopilotToolWindow, FrameworkElement element)
        {
            _window = autopilotToolWindow;
            _element = element;
            _dispatcherService = dispatcherService;
        }

        public async Task ShowPanel(bool headerVisibility = true)
        {
            await _dispatcherService.InvokeAsync(() => _window.ShowCardDetails(_element, headerVisibility));
        }
    }
}
