/*
 * Feature set built on the base FeaturesService that turns off computer vision, native text,
 * image, UI Explorer, variable support and both selection helper UI elements. All other features
 * and the constructor dependencies are passed straight through to the base class.
 */
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Features;
using UiPath.UIAutomationNext.Services;

namespace UiPath.ClipboardAI.Services;

internal class SemaFeaturesService : FeaturesService
{
    public SemaFeaturesService(
          IStudioService studioService
        , IWebViewService webViewService
        , IUserSettingsService userSettingsService
        , IEnvironmentService environmentService
    ) : base(studioService, webViewService, userSettingsService, environmentService)
    {
    }

    /// <summary>
    /// These overrides return constant false whatever the studio, settings or environment services
    /// report.
    /// </summary>
    public override bool IsComputerVisionAvailable => false;
    public override bool IsNativeTextAvailable => false;
    public override bool IsImageAvailable => false;
    public override bool IsUiExplorerAvailable => false;
    public override bool IsVariableSupportEnabled => false;
    public override bool EnableSelectionHelperWebView => false;
    public override bool EnableSelectionHelperBanner => false;
}
