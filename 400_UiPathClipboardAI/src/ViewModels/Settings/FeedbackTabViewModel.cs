using System.Threading.Tasks;
using UiPath.ClipboardAI.Enums;
using UiPath.ClipboardAI.Properties;
using UiPath.ClipboardAI.Services.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.ViewModels.Settings;

/// <summary>
/// Settings tab that hosts the feedback widget; the widget sends its feedback itself, so the tab
/// has nothing to save.
/// </summary>
internal class FeedbackTabViewModel : BaseTabViewModel
{
    public FeedbackTabViewModel(
        bool isIntegratedApp,
        IFeedbackService feedbackService,
        IDiagnosticsService diagnosticsService,
        ITaggedLoggerFactory loggerFactory)
    {
        IsIntegratedApp = isIntegratedApp;
        FeedbackWidgetViewModel = new FeedbackWidgetViewModel(feedbackService, diagnosticsService, loggerFactory);
    }

    public override int Id => (int)SettingsTab.Feedback;
    public override string Header => UiPath_ClipboardAI.Feedback;
    public bool IsIntegratedApp { get; }
    public FeedbackWidgetViewModel FeedbackWidgetViewModel { get; }
    public override bool HasChanges => false;
    public override Task SaveAsync() => Task.CompletedTask;
    public override bool IsValid() => true;
}
