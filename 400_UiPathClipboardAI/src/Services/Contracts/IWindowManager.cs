/*
 * Shows, closes and queries the app's windows: tray icon, toolbar, detection type, preview
 * execution, schema matching, settings, trial expiration, image viewer, folder picker, server
 * message, update prompt and sign-in. Only CloseDetectionTypeWindowAsync returns a Task; every
 * other member is synchronous.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Models.Contracts;
using UiPath.ClipboardAI.Windows.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IWindowManager
    {
        void EnableUI();

        void HideAppTrayIcon();

        void ShowAppTrayIcon();

        bool IsToolbarVisible();

        bool EnsureVisibleToolbarWindow();

        /// <summary>
        /// focusable is true when omitted, so a call with no argument asks for a focusable toolbar.
        /// </summary>
        void EnsureFocusableToolbarWindow(bool focusable = true);

        IToolbarWindow GetToolbarWindow();

        void SetToolbarWindow(IToolbarWindow toolbarWindow);

        IDetectionTypeWindow GetDetectionTypeWindow();

        void CloseToolbarWindow();

        void ShowPreviewExecutionWindow();

        void ClosePreviewExecutionWindow();

        void ShowDetectionTypeWindow(DetectionContext context);

        Task CloseDetectionTypeWindowAsync(bool isConfirmed);

        string ShowSelectFolderWindow();

        /// <summary>
        /// doNotShowAgain comes back through an out parameter, so callers must supply a bool
        /// variable to receive it.
        /// </summary>
        void ShowServerMessage(ServerMessage message, out bool doNotShowAgain);

        /// <summary>
        /// Returns an InstallUpdateTiming value for the given version and update message.
        /// </summary>
        InstallUpdateTiming ShowUpdateAvailable(string version, string updateMessage);

        bool ShowSignInWithGoogleWindow();

        void ShowSchemaMatchingWindow(SchemaMatching schemaMatching);

        ISchemaMatchingViewModel GetSchemaMatchingViewModel();

        void CloseSchemaMatchingWindow();

        bool IsSchemaMatchingWindowOpen();

        void ShowSettingsWindow(int settingsTab = 0);

        void CloseSettingsWindow();

        void ShowTrialExpirationWindow(UserConsumptionStatistics consumptionStatistics, UserInfo userInfo);

        void ShowImageViewerWindow(IImageViewerSourceProvider provider);
    }
}
