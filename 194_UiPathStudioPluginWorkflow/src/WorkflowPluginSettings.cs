using UiPath.Project;
using UiPath.Studio.ObjectBrowser.SelectionWizard;
using UiPath.Studio.Plugin.Workflow.Settings.Models;
using UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Settings.Models;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// The workflow plug-in's user settings, kept by the settings service. A setting left null has
    /// not been chosen yet; readers fall back to their own default (or to what a governance policy
    /// sets).
    /// </summary>
    [Serializable]
    public class WorkflowPluginSettings
    {
        public ExpressionLanguage? DefaultProjectLanguage { get; set; }

        public string DefaultProjectFolder { get; set; }

        public bool? IsDockedCreatedAnnotation { get; set; }

        public bool? IsCollapsedViewSlim { get; set; }

        public bool? HideSequences { get; set; }

        public bool? ModernBehavior { get; set; }

        /// <summary>The user chose not to see the legacy framework warning bar again.</summary>
        public bool? DoNotShowLegacyProjectInfoBar { get; set; }

        public bool? ObjectRepositoryEnforced { get; set; }

        public bool? RunAnalyzerOnRun { get; set; }

        public bool? RunAnalyzerOnPublish { get; set; }

        public bool? RunAnalyzerOnPush { get; set; }

        public ProjectAnalysisScope? AnalysisScope { get; set; }

        public string AdditionalAnalyzerRulePath { get; set; }

        public bool? EnableDiscoveredActivities { get; set; }

        public bool? UseConnectionService { get; set; }

        public bool? ShowDataManagerOnly { get; set; }

        public bool? ShowPropertiesInline { get; set; }

        public bool? SaveToCloudByDefault { get; set; }

        public bool? EnableGenerativeAi { get; set; }

        /// <summary>The size the expression editor had when it was last closed.</summary>
        public double ExpressionEditorHeight { get; set; }

        public double ExpressionEditorWidth { get; set; }

        public ExpressionEditorSettings ExpressionEditorSettings { get; set; }

        public TemplateOnboardingSettings TemplateOnboardingSettings { get; set; }

        /// <summary>The object recorder window's place, size and options.</summary>
        public ObjectRecorderSettings ObjectRecorderSettings { get; set; }

        /// <summary>The address of the online activity recommendations; null for the built-in one.</summary>
        public string ActivityOnlineRecommendationUrl { get; set; }

        /// <summary>The key sent to the online activity recommendations; null for the built-in one.</summary>
        public string ActivityOnlineRecommendationApiKey { get; set; }

        /// <summary>How long a recommendations request may take, in milliseconds; 0 for the built-in timeout.</summary>
        public int ActivityOnlineRecommendationTimeout { get; set; }
    }
}
