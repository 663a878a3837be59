/*
 * Shows and hides a toast window and an overlay window. The window factory creates each window's
 * view model on first use, and the provider keeps and reuses it for every later call, including
 * calls to the Hide methods.
 */
using System.Threading.Tasks;

using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;

namespace UiPath.ClipboardAI.Services
{
    internal class ApplicationInteractionProvider : IApplicationInteractionProvider
    {
        private readonly IWindowFactory _windowFactory;
        /// <summary>
        /// Both view models are null until the first show or hide call for that window.
        /// </summary>
        private IApplicationToastWindowViewModel _applicationToastWindowViewModel;
        private IApplicationOverlayWindowViewModel _applicationOverlayWindowViewModel;

        public ApplicationInteractionProvider(IWindowFactory windowFactory)
        {
            _windowFactory=windowFactory;
        }
        

        public Task ShowToastAsync(ShowApplicationToastRequest request)
        {
            var view = GetApplicationToastWindow();

            return view.ShowAsync(request);
        }

        public void HideToast()
        {
            var view = GetApplicationToastWindow();

            view.Hide();
        }

        public Task ShowOverlayAsync(AppOverlayInfo overlayInfo)
        {
            var view = GetApplicationOverlayWindow();

            return view.ShowAsync(overlayInfo);
        }

        public void HideOverlay()
        {
            var view = GetApplicationOverlayWindow();

            view.Hide();
        }

        private IApplicationOverlayWindowViewModel GetApplicationOverlayWindow()
        {
            // The ?? assignment creates the overlay view model once, so Show and Hide always act
            // on the same instance.
            return (_applicationOverlayWindowViewModel ?? (_applicationOverlayWindowViewModel = _windowFactory.CreateApplicationOverlayWindow()));
        }

        private IApplicationToastWindowViewModel GetApplicationToastWindow()
        {
            return (_applicationToastWindowViewModel ?? (_applicationToastWindowViewModel = _windowFactory.CreateApplicationToastWindow()));
        }

    }
}
