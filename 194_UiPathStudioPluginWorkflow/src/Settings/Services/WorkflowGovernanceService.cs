/*
 * Builds the workflow plugin's governed settings, deciding for each one whether a policy config
 * (Config, from the base category service) fixes its value, whether the user may edit it, and
 * where the user's own value is read and written. The constructor registers this category's config
 * provider and rule processor, then builds one GovernedValue per setting and commits them. Most
 * user values live in the WorkflowPluginSettings object of the settings service, while the three
 * default publish locations live in the publish settings history service. The publish-path methods
 * route by output type to the matching governed value, and Log reports telemetry only for a new
 * category config.
 */
using System.Linq;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Governance;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Governance.Models;
using UiPath.Studio.Governance.Services;
using UiPath.Studio.Plugin.Workflow.Settings.Models;
using UiPath.Studio.Shared.Publish.Models;
using UiPath.Project;
using ExpressionLanguage = UiPath.Project.ExpressionLanguage;

namespace UiPath.Studio.Plugin.Workflow.Settings.Services
{
    /// <summary>
    /// Every lambda set up in the constructor reads Config and IsNewCategoryConfig at the moment it
    /// is called, not when it is created. Each setting therefore follows whatever policy the base
    /// class holds at read time.
    /// </summary>
    internal class WorkflowGovernanceService : CategoryGovernanceService<GovernanceWorkflowConfig>, Plugin.Workflow.Shared.Governance.IWorkflowGovernanceService
    {
        /// <summary>
        /// Source and sink for the user's WorkflowPluginSettings values, which back most settings
        /// when no policy governs them.
        /// </summary>
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Holds the per-output-type custom publish location. It is always reached through ?., so
        /// when it is null, reads yield null and writes are dropped.
        /// </summary>
        private readonly IPublishSettingsHistoryService _publishSettingsHistoryService;
        /// <summary>
        /// Used only by Log.
        /// </summary>
        private readonly ITelemetryProvider _telemetryProvider;

        /// <summary>
        /// The profile key goes to the base class, and Log later reports it as _profileKey. The
        /// profile is also read once for the ForceModernBehavior flag further down.
        /// </summary>
        public WorkflowGovernanceService(IGovernanceService governanceService,
                                         IGovernanceGenerator governanceGenerator,
                                         GovernanceWorkflowProvider governanceProvider,
                                         WorkflowRulesProcessor rulesProcessor,
                                         IRoboticsOpsGovernanceService roboticsOpsGovernanceService,
                                         ISettingsService settingsService,
                                         IPublishSettingsHistoryService publishSettingsHistoryService,
                                         ITelemetryProvider telemetryProvider,
                                         IProfile profile)
            : base(profile.ProfileKey, governanceService, roboticsOpsGovernanceService)
        {
            _settingsService = settingsService;
            _publishSettingsHistoryService = publishSettingsHistoryService;
            _telemetryProvider = telemetryProvider;
            // Both registrations run once per instance, before any governed value is built, so the
            // generator and the ops service know how to handle the workflow category.
            governanceGenerator.RegisterCategoryConfigProvider(governanceProvider);
            roboticsOpsGovernanceService.RegisterRuleProcessor<GovernanceWorkflowConfig>(rulesProcessor);

            // All settings follow the same pattern. A setting is governed when the policy supplies
            // a value and either forbids editing or the config is new to this category. Editing is
            // allowed when there is no policy or its parameter allows it. For example, a policy
            // language with AllowEdit true on an existing config is not governed, so the user's
            // own setting is used. GetGovernedValue reads Config without a null check, so it only
            // makes sense when ResolveIsGoverned holds.
            DefaultProjectLanguage = new GovernedValue<ExpressionLanguage>
            {
                ResolveIsGoverned = () => Config?.DefaultProjectLanguage != null && (!Config.DefaultProjectLanguageParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.DefaultProjectLanguageParam.AllowEdit,
                SetValue = v => _settingsService.SetInSettingObject<Plugin.Workflow.WorkflowPluginSettings>(s => s.DefaultProjectLanguage = v),
                GetFallbackValue = () => _settingsService.GetSettingObject<Plugin.Workflow.WorkflowPluginSettings>()?.DefaultProjectLanguage ?? default(ExpressionLanguage),
                GetGovernedValue = () => Config.DefaultProjectLanguage ?? default(ExpressionLanguage)
            }.Commit();

            // Not a user setting: shown unless a policy turns it off.
            DisplayLegacyFrameworkDeprecation = new GovernedValue<bool>
            {
                ResolveIsGoverned = () => Config?.DisplayLegacyFrameworkDeprecation != null,
                ResolveAllowEdit = () => false,
                GetFallbackValue = () => true,
                GetGovernedValue = () => Config.DisplayLegacyFrameworkDeprecation.Value
            }.Commit();

            // Stored in the settings object as IsDockedCreatedAnnotation. It falls back to false
            // when there is no settings object.
            DockedAnnotations = new GovernedValue<bool>
            {
                ResolveIsGoverned = () => Config?.DockedAnnotations != null && (!Config.DockedAnnotationsParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.DockedAnnotationsParam.AllowEdit,
                SetValue = v => _settingsService.SetInSettingObject<Plugin.Workflow.WorkflowPluginSettings>(s => s.IsDockedCreatedAnnotation = v),
                GetFallbackValue = () => _settingsService.GetSettingObject<Plugin.Workflow.WorkflowPluginSettings>()?.IsDockedCreatedAnnotation ?? false,
                GetGovernedValue = () => Config.DockedAnnotations.Value
            }.Commit();

            // Same shape as the settings above: it reads the stored IsCollapsedViewSlim and
            // defaults to false when no settings object is available.
            IsCollapsedViewSlim = new GovernedValue<bool>
            {
                ResolveIsGoverned = () => Config?.IsCollapsedViewSlim != null && (!Config.IsCollapsedViewSlimParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.IsCollapsedViewSlimParam.AllowEdit,
                SetValue = v => _settingsService.SetInSettingObject<Plugin.Workflow.WorkflowPluginSettings>(s => s.IsCollapsedViewSlim = v),
                GetFallbackValue = () => _settingsService.GetSettingObject<Plugin.Workflow.WorkflowPluginSettings>()?.IsCollapsedViewSlim ?? false,
                GetGovernedValue = () => Config.IsCollapsedViewSlim.Value
            }.Commit();

            // The user value is kept under RunAnalyzerOnPublish, not under the governed name.
            AnalyzeOnPublish = new GovernedValue<bool>
            {
                ResolveIsGoverned = () => Config?.AnalyzeOnPublish != null && (!Config.AnalyzeOnPublishParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.AnalyzeOnPublishParam.AllowEdit,
                SetValue = v => _settingsService.SetInSettingObject<Plugin.Workflow.WorkflowPluginSettings>(s => s.RunAnalyzerOnPublish = v),
                GetFallbackValue = () => _settingsService.GetSettingObject<Plugin.Workflow.WorkflowPluginSettings>()?.RunAnalyzerOnPublish ?? false,
                GetGovernedValue = () => Config.AnalyzeOnPublish.Value
            }.Commit();

            // The user value is kept under RunAnalyzerOnRun. Like the others, it is governed only
            // when the policy sets it and either locks it or the config is new.
            AnalyzeOnRun = new GovernedValue<bool>
            {
                ResolveIsGoverned = () => Config?.AnalyzeOnRun != null && (!Config.AnalyzeOnRunParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.AnalyzeOnRunParam.AllowEdit,
                SetValue = v => _settingsService.SetInSettingObject<Plugin.Workflow.WorkflowPluginSettings>(s => s.RunAnalyzerOnRun = v),
                GetFallbackValue = () => _settingsService.GetSettingObject<Plugin.Workflow.WorkflowPluginSettings>()?.RunAnalyzerOnRun ?? false,
                GetGovernedValue = () => Config.AnalyzeOnRun.Value
            }.Commit();
            // The policy holds a nullable bool AnalyzeRpaXamlsOnly rather than a scope, and it is
            // translated here. True gives RpaXamlsOnly, while false or null gives All. For
            // example, a locked policy with AnalyzeRpaXamlsOnly false forces All. The user's own
            // fallback is the stored AnalysisScope, or All when there is none.
            AnalysisScope = new GovernedValue<ProjectAnalysisScope>
            {
                ResolveIsGoverned = () => Config?.AnalyzeRpaXamlsOnly != null && (!Config.AnalyzeRpaXamlsOnlyParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.AnalyzeRpaXamlsOnlyParam.AllowEdit,
                SetValue = v => _settingsService.SetInSettingObject<Plugin.Workflow.WorkflowPluginSettings>(s => s.AnalysisScope = v),
                GetFallbackValue = () => _settingsService.GetSettingObject<Plugin.Workflow.WorkflowPluginSettings>()?.AnalysisScope ?? ProjectAnalysisScope.All,
                GetGovernedValue = () => !(Config.AnalyzeRpaXamlsOnly ?? false) ? ProjectAnalysisScope.All : ProjectAnalysisScope.RpaXamlsOnly
            }.Commit();

            // Read once here and captured by the lambdas below, so a later change to the profile
            // flag does not reach this instance.
            var forceModernBehavior = profile.GetFlag("ForceModernBehavior");
            // When the flag is on, editing is turned off. Both the fallback and the governed value
            // then read true, whatever the user setting or the policy says. For example, with the
            // flag on and a policy of false, the value is still true. With the flag off, the
            // setting behaves like the others.
            var modernBehavior = new GovernedValue<bool>
            {
                ResolveIsGoverned = () => Config?.ModernBehavior != null && (!Config.ModernBehaviorParam.AllowEdit || IsNewCategoryConfig),
                
                ResolveAllowEdit = () => !forceModernBehavior && (Config == null || Config.ModernBehaviorParam.AllowEdit),
                
                SetValue = v => _settingsService.SetInSettingObject<Plugin.Workflow.WorkflowPluginSettings>(s => s.ModernBehavior = v),
                
                GetFallbackValue = () => forceModernBehavior || (_settingsService.GetSettingObject<Plugin.Workflow.WorkflowPluginSettings>()?.ModernBehavior ?? false),
                
                GetGovernedValue = () => forceModernBehavior || Config.ModernBehavior.Value,
            };

            // Commit is called only when modern behavior is not forced. The forced value is still
            // exposed through the property below.
            if (!forceModernBehavior)
            {
                modernBehavior.Commit();
            }

            // Assigned in both cases, so ModernBehavior is never null even when it was not
            // committed.
            ModernBehavior = modernBehavior;

            // It falls back to false when there is no settings object.
            ObjectRepositoryEnforced = new GovernedValue<bool>
            {
                ResolveIsGoverned = () => Config?.ObjectRepositoryEnforced != null && (!Config.ObjectRepositoryEnforcedParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.ObjectRepositoryEnforcedParam.AllowEdit,
                SetValue = v => _settingsService.SetInSettingObject<Plugin.Workflow.WorkflowPluginSettings>(s => s.ObjectRepositoryEnforced = v),
                GetFallbackValue = () => _settingsService.GetSettingObject<Plugin.Workflow.WorkflowPluginSettings>()?.ObjectRepositoryEnforced ?? false,
                GetGovernedValue = () => Config.ObjectRepositoryEnforced.Value
            }.Commit();

            // A string setting counts as governed whenever the policy string is not null, which
            // includes an empty string. The fallback is null when there is no settings object or
            // no stored path.
            WorkflowAnalyzerRulesPath = new GovernedValue<string>
            {
                ResolveIsGoverned = () => Config?.AdditionalAnalyzerRulePath != null && (!Config.AdditionalAnalyzerRulePathParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.AdditionalAnalyzerRulePathParam.AllowEdit,
                SetValue = v => _settingsService.SetInSettingObject<Plugin.Workflow.WorkflowPluginSettings>(s => s.AdditionalAnalyzerRulePath = v),
                GetFallbackValue = () => _settingsService.GetSettingObject<Plugin.Workflow.WorkflowPluginSettings>()?.AdditionalAnalyzerRulePath,
                GetGovernedValue = () => Config.AdditionalAnalyzerRulePath
            }.Commit();

            // Same rule as the analyzer rules path: any non-null policy folder can govern, and a
            // missing settings object falls back to null.
            DefaultProjectFolder = new GovernedValue<string>
            {
                ResolveIsGoverned = () => Config?.DefaultProjectFolder != null && (!Config.DefaultProjectFolderParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.DefaultProjectFolderParam.AllowEdit,
                SetValue = v => _settingsService.SetInSettingObject<Plugin.Workflow.WorkflowPluginSettings>(s => s.DefaultProjectFolder = v),
                GetFallbackValue = () => _settingsService.GetSettingObject<Plugin.Workflow.WorkflowPluginSettings>()?.DefaultProjectFolder,
                GetGovernedValue = () => Config.DefaultProjectFolder
            }.Commit();

            // Unlike the earlier settings, the user value lives in the publish settings history
            // under StandardProcess, not in WorkflowPluginSettings.
            DefaultProcessPublishUrl = new GovernedValue<string>
            {
                ResolveIsGoverned = () => Config?.DefaultProcessPublishUrl != null && (!Config.DefaultProcessPublishUrlParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.DefaultProcessPublishUrlParam.AllowEdit,
                SetValue = v => SetFallbackPublishPath(v, PublishOutputType.StandardProcess),
                GetFallbackValue = () => GetFallbackPublishPath(PublishOutputType.StandardProcess),
                GetGovernedValue = () => Config.DefaultProcessPublishUrl
            }.Commit();

            // Same as the process URL, but stored under the Library output type.
            DefaultLibraryPublishUrl = new GovernedValue<string>
            {
                ResolveIsGoverned = () => Config?.DefaultLibraryPublishUrl != null && (!Config.DefaultLibraryPublishUrlParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.DefaultLibraryPublishUrlParam.AllowEdit,
                SetValue = v => SetFallbackPublishPath(v, PublishOutputType.Library),
                GetFallbackValue = () => GetFallbackPublishPath(PublishOutputType.Library),
                GetGovernedValue = () => Config.DefaultLibraryPublishUrl
            }.Commit();

            // Same as the process URL, but stored under the Template output type.
            DefaultTemplatePublishUrl = new GovernedValue<string>
            {
                ResolveIsGoverned = () => Config?.DefaultTemplatePublishUrl != null && (!Config.DefaultTemplatePublishUrlParam.AllowEdit || IsNewCategoryConfig),
                ResolveAllowEdit = () => Config == null || Config.DefaultTemplatePublishUrlParam.AllowEdit,
                SetValue = v => SetFallbackPublishPath(v, PublishOutputType.Template),
                GetFallbackValue = () => GetFallbackPublishPath(PublishOutputType.Template),
                GetGovernedValue = () => Config.DefaultTemplatePublishUrl
            }.Commit();
        }

        /// <summary>
        /// All governed properties are get-only and are assigned exactly once in the constructor.
        /// </summary>
        public IGovernedValue<bool> DockedAnnotations { get; }

        public IGovernedValue<bool> DisplayLegacyFrameworkDeprecation { get; }

        public IGovernedValue<bool> IsCollapsedViewSlim { get; }

        public IGovernedValue<ExpressionLanguage> DefaultProjectLanguage { get; }

        public IGovernedValue<bool> AnalyzeOnPublish { get; }

        public IGovernedValue<bool> AnalyzeOnRun { get; }

        public IGovernedValue<ProjectAnalysisScope> AnalysisScope { get; }

        public IGovernedValue<bool> ModernBehavior { get; }

        public IGovernedValue<bool> ObjectRepositoryEnforced { get; }

        public IGovernedValue<string> WorkflowAnalyzerRulesPath { get; }

        public IGovernedValue<string> DefaultProjectFolder { get; }

        public IGovernedValue<string> DefaultProcessPublishUrl { get; }

        public IGovernedValue<string> DefaultLibraryPublishUrl { get; }

        public IGovernedValue<string> DefaultTemplatePublishUrl { get; }

        // The workflow policy of this version has no parameters for these settings, so they are
        // never governed here; callers read them as "not governed" and keep the user's setting.
        public IGovernedValue<bool> AnalyzeOnPush => null;

        public IGovernedValue<bool> ExportAnalyzerResults => null;

        public IGovernedValue<bool> EnableDiscoveredActivities => null;

        public IGovernedValue<bool> UseConnectionService => null;

        public IGovernedValue<bool> ShowDataManagerOnly => null;

        public IGovernedValue<bool> ShowPropertiesInline => null;

        public IGovernedValue<bool> SaveToCloudByDefault => null;

        public IGovernedValue<bool> EnableGenerativeAi => null;

        /// <summary>
        /// Returns null when the history service is null or when it has no predefined location for
        /// this output type. Otherwise it returns that location's PublishUri.
        /// </summary>
        protected string GetFallbackPublishPath(PublishOutputType publishType)
        {
            return _publishSettingsHistoryService?.GetPredefinedCustomPublishLocation(publishType)?.PublishUri;
        }

        /// <summary>
        /// Wraps the path in a PublishUriEntry with an empty second part. The history service
        /// stores one predefined location per output type.
        /// </summary>
        protected void SetFallbackPublishPath(string path, PublishOutputType publishType)
        {
            var newValue = new PublishUriEntry(path, string.Empty);
            _publishSettingsHistoryService?.SetPredefinedCustomPublishLocation(newValue, publishType);
        }

        /// <summary>
        /// Each case returns the governed value's Value, which yields either the policy value or
        /// the history fallback. Output types other than these three return null.
        /// </summary>
        public string GetDefaultPublishPath(PublishOutputType publishType)
        {
            switch (publishType)
            {
                case PublishOutputType.StandardProcess:
                    return DefaultProcessPublishUrl.Value;
                case PublishOutputType.Library:
                    return DefaultLibraryPublishUrl.Value;
                case PublishOutputType.Template:
                    return DefaultTemplatePublishUrl.Value;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes go through the governed value, so the same governance rules apply as for direct
        /// property use. Output types other than these three are silently ignored.
        /// </summary>
        public void SetDefaultPublishPath(string path, PublishOutputType publishType)
        {
            switch (publishType)
            {
                case PublishOutputType.StandardProcess:
                    DefaultProcessPublishUrl.Value = path;
                    break;
                case PublishOutputType.Library:
                    DefaultLibraryPublishUrl.Value = path;
                    break;
                case PublishOutputType.Template:
                    DefaultTemplatePublishUrl.Value = path;
                    break;
            }
        }

        /// <summary>
        /// Fires nothing unless the config is new to this category. When it is new, one load event
        /// carries the profile key, followed by one event for each of the four listed settings the
        /// policy sets. For example, a config setting only AnalyzeOnRun sends two events. Other
        /// settings, such as language, scope, paths and modern behavior, are not reported.
        /// </summary>
        protected override void Log(GovernanceWorkflowConfig config)
        {
            if (!IsNewCategoryConfig) return;

            _telemetryProvider.FireEvent("WorkflowGovernanceLoaded", ("Profile", _profileKey));

            if (config.DockedAnnotations != null)
            {
                _telemetryProvider.FireEvent("Governance_DockedAnnotations", ("Value", config.DockedAnnotations.Value));
            }

            if (config.IsCollapsedViewSlim != null)
            {
                _telemetryProvider.FireEvent("Governance_IsCollapsedViewSlim", ("Value", config.IsCollapsedViewSlim.Value));
            }

            if (config.AnalyzeOnPublish != null)
            {
                _telemetryProvider.FireEvent("Governance_AnalyzeOnPublish", ("Value", config.AnalyzeOnPublish.Value));
            }

            if (config.AnalyzeOnRun != null)
            {
                _telemetryProvider.FireEvent("Governance_AnalyzeOnRun", ("Value", config.AnalyzeOnRun.Value));
            }
        }
    }
}
