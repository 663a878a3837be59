/*
 * Creates view models for the app's windows. Several return a plain IWindowViewModel, while the
 * toast, overlay, schema matching, image viewer and modal windows get their own interfaces. Inputs
 * such as a schema matching, a detection context, consumption statistics or an image source are
 * passed in at creation.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.ClipboardAI.Models;
using UiPath.ClipboardAI.Models.Contracts;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IWindowFactory
    {
        IApplicationToastWindowViewModel CreateApplicationToastWindow();

        IApplicationOverlayWindowViewModel CreateApplicationOverlayWindow();

        ISchemaMatchingViewModel CreateSchemaMatchingWindow(SchemaMatching schemaMatching);

        IWindowViewModel CreateDetectionTypeWindow(DetectionContext context);

        IWindowViewModel CreatePreviewExecutionWindow();

        /// <summary>
        /// Omitted arguments give tab 0 and a non-integrated app, the same defaults as the settings
        /// view model factory.
        /// </summary>
        IWindowViewModel CreateSettingsWindow(int selectedTab = 0, bool isIntegratedApp = false);

        /// <summary>
        /// The trial expiration window gets both the consumption statistics and the user info.
        /// </summary>
        IModalWindowViewModel CreateTrialExpirationWindow(
            UserConsumptionStatistics consumptionStatistics,
            UserInfo userInfo
            );

        IImageViewerWindowViewModel CreateImageViewerWindow(IImageViewerSourceProvider provider);

        IModalWindowViewModel CreateSignInWithGoogleWindow();

        IWindowViewModel CreateToolbarWindow(bool isBackground, bool isIntegratedApp);

        IWindowViewModel CreateNoRibbonToolbarWindow();
    }
}
