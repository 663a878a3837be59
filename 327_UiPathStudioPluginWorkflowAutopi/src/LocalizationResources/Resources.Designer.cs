using System.Globalization;
using System.Resources;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.LocalizationResources;

/// <summary>
/// The autopilot features' texts (Resources.resx beside this file), in the user's culture.
/// </summary>
internal static class Resources
{
    private static ResourceManager _resourceManager;

    internal static ResourceManager ResourceManager =>
        _resourceManager ??= new ResourceManager("UiPath.Studio.Plugin.Workflow.Autopilot.LocalizationResources.Resources", typeof(Resources).Assembly);

    internal static CultureInfo Culture { get; set; }

    public static string Autopilot_WorkflowFix_VBSyntaxRelatedIssues => ResourceManager.GetString("Autopilot_WorkflowFix_VBSyntaxRelatedIssues", Culture);

    public static string DocumentationSearchAnswer_Loading => ResourceManager.GetString("DocumentationSearchAnswer_Loading", Culture);

    public static string DocumentationSearchPanelCard_ActionName => ResourceManager.GetString("DocumentationSearchPanelCard_ActionName", Culture);

    public static string DocumentationSearchPanelCard_Description => ResourceManager.GetString("DocumentationSearchPanelCard_Description", Culture);

    public static string DocumentationSearchPanel_Title => ResourceManager.GetString("DocumentationSearchPanel_Title", Culture);

    public static string WorkflowFixCard_NoSuggestionAvailable => ResourceManager.GetString("WorkflowFixCard_NoSuggestionAvailable", Culture);

    public static string WorkflowFixPanelCard_ActionName => ResourceManager.GetString("WorkflowFixPanelCard_ActionName", Culture);

    public static string WorkflowFixPanelCard_MultipleErrorDescription => ResourceManager.GetString("WorkflowFixPanelCard_MultipleErrorDescription", Culture);

    public static string WorkflowFixPanelCard_NoErrorsDescription => ResourceManager.GetString("WorkflowFixPanelCard_NoErrorsDescription", Culture);

    public static string WorkflowFixPanelCard_SingleErrorDescription => ResourceManager.GetString("WorkflowFixPanelCard_SingleErrorDescription", Culture);

    public static string WorkflowFixPanelCard_Title => ResourceManager.GetString("WorkflowFixPanelCard_Title", Culture);

    public static string WorkflowFixSuggestion_CouldNotApplyFix => ResourceManager.GetString("WorkflowFixSuggestion_CouldNotApplyFix", Culture);

    public static string WorkflowFixSuggestion_FixApplied => ResourceManager.GetString("WorkflowFixSuggestion_FixApplied", Culture);

    public static string WorkflowFixSuggestion_Loading => ResourceManager.GetString("WorkflowFixSuggestion_Loading", Culture);

    public static string WorkflowFix_DislikedSuggestionAnnouncer => ResourceManager.GetString("WorkflowFix_DislikedSuggestionAnnouncer", Culture);

    public static string WorkflowFix_LikedSuggestionAnnouncer => ResourceManager.GetString("WorkflowFix_LikedSuggestionAnnouncer", Culture);

    public static string WorkflowFix_NegativeFeedbackSent => ResourceManager.GetString("WorkflowFix_NegativeFeedbackSent", Culture);

    public static string WorkflowFix_NoErrorsMessage => ResourceManager.GetString("WorkflowFix_NoErrorsMessage", Culture);

    public static string WorkflowFix_PositiveFeedbackSent => ResourceManager.GetString("WorkflowFix_PositiveFeedbackSent", Culture);

    public static string WorkflowFix_ReviewErrorsMessage => ResourceManager.GetString("WorkflowFix_ReviewErrorsMessage", Culture);

    public static string WorkflowFix_SuggestionAnnouncer => ResourceManager.GetString("WorkflowFix_SuggestionAnnouncer", Culture);

    public static string WorkflowFix_SuggestionNotLoaded => ResourceManager.GetString("WorkflowFix_SuggestionNotLoaded", Culture);
}
