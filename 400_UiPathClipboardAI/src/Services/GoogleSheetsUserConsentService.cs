/*
 * Shows the sign-in-with-Google window through the dispatcher service and returns the boolean
 * result of that window call.
 */
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.Semantic.Activities.Services.GoogleSheets;
using UiPath.Shared.Activities.Design.Contracts;

namespace UiPath.ClipboardAI.Services
{
    internal class GoogleSheetsUserConsentService : IGoogleSheetsUserConsentService
    {
        private readonly IWindowManager _windowManager;
        private readonly IDispatcherService _dispatcherService;
        public GoogleSheetsUserConsentService(IWindowManager windowManager, IDispatcherService dispatcherService)
        {
            _windowManager = windowManager;
            _dispatcherService = dispatcherService;
        }

        public bool ShowSignInWithGoogleWindow()
        {
            // Invoke runs the window call on the dispatcher and passes back its result.
            return _dispatcherService.Invoke(() => _windowManager.ShowSignInWithGoogleWindow());
        }
    }
}
