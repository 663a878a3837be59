/*
 * Builds the workflow category of a governance configuration and converts it into the RoboticOps
 * JSON format. GetCategoryConfigAsync takes a snapshot of the current workflow plugin settings and
 * the predefined custom publish locations and puts them into a GovernanceWorkflowConfig.
 * GetCategoryConfigInRoboticOpsFormatAsync first uses the config that the governance service holds
 * for the profile key. It falls back to that settings snapshot only when the service returns null,
 * and then hands the result to the workflow rule processor.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Governance.Models;
using UiPath.Studio.Governance.Services;
using UiPath.Studio.Plugin.Workflow.Settings.Models;

namespace UiPath.Studio.Plugin.Workflow.Settings.Services
{
    /// <inheritdoc />
    public class GovernanceWorkflowProvider : IGovernanceCategoryConfigProvider
    {
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// May be null: the null-conditional calls below then leave all three publish URLs null
        /// instead of throwing.
        /// </summary>
        private readonly IPublishSettingsHistoryService _publishSettingsHistoryService;
        private readonly IRoboticsOpsGovernanceService _roboticsOpsGovernanceService;
        private readonly IGovernanceService _governanceService;

        /// <inheritdoc />
        public GovernanceWorkflowProvider(ISettingsService settingsService,
                                          IPublishSettingsHistoryService publishSettingsHistoryService,
                                          IRoboticsOpsGovernanceService roboticsOpsGovernanceService,
                                          IGovernanceService governanceService)
        {
            _settingsService = settingsService;
            _publishSettingsHistoryService = publishSettingsHistoryService;
            _roboticsOpsGovernanceService = roboticsOpsGovernanceService;
            _governanceService = governanceService;
        }

        /// <inheritdoc />
        public Task<GovernanceCategoryConfig> GetCategoryConfigAsync(string profileKey)
        {
            // The settings are read on each call, so the config reflects the settings as they are
            // at that moment.
            var currentSettings = this._settingsService.GetSettingObject<WorkflowPluginSettings>();
            // AnalyzeRpaXamlsOnly is true only when the scope is RpaXamlsOnly, and false for any
            // other scope; a publish URL is null when no predefined location exists for that
            // output type.
            var workflowConfig = new GovernanceWorkflowConfig
                                 {
                                     DefaultProjectLanguage = currentSettings.DefaultProjectLanguage,
                                     DockedAnnotations = currentSettings.IsDockedCreatedAnnotation,
                                     IsCollapsedViewSlim = currentSettings.IsCollapsedViewSlim,
                                     AnalyzeOnPublish = currentSettings.RunAnalyzerOnPublish,
                                     AnalyzeOnRun = currentSettings.RunAnalyzerOnRun,
                                     AnalyzeRpaXamlsOnly = currentSettings.AnalysisScope == ProjectAnalysisScope.RpaXamlsOnly,
                                     AdditionalAnalyzerRulePath = currentSettings.AdditionalAnalyzerRulePath,
                                     DefaultProjectFolder = currentSettings.DefaultProjectFolder,
                                     ModernBehavior = currentSettings.ModernBehavior,
                                     ObjectRepositoryEnforced = currentSettings.ObjectRepositoryEnforced,
                                     DefaultProcessPublishUrl = this._publishSettingsHistoryService
                                                                    ?.GetPredefinedCustomPublishLocation(PublishOutputType.Project)?.PublishUri,
                                     DefaultLibraryPublishUrl = this._publishSettingsHistoryService
                                                                    ?.GetPredefinedCustomPublishLocation(PublishOutputType.Library)?.PublishUri,
                                     DefaultTemplatePublishUrl = this._publishSettingsHistoryService
                                                                     ?.GetPredefinedCustomPublishLocation(PublishOutputType.Template)?.PublishUri
                                 };

            // Everything is computed synchronously, so the finished config is wrapped in an
            // already completed task.
            return Task.FromResult((GovernanceCategoryConfig)workflowConfig);
        }

        /// <inheritdoc />
        public async Task<JObject> GetCategoryConfigInRoboticOpsFormatAsync(string profileKey)
        {
            // A config stored for this profile takes precedence over the user's local settings.
            var workflowConfig = this._governanceService.GetCategoryConfig<GovernanceWorkflowConfig>(profileKey);
            if (workflowConfig == null)
            {
                // The cast holds because GetCategoryConfigAsync always builds a
                // GovernanceWorkflowConfig.
                workflowConfig = (GovernanceWorkflowConfig)await this.GetCategoryConfigAsync(profileKey);
            }

            // The rule processor registered for GovernanceWorkflowConfig turns the config into the
            // JObject returned to the caller.
            return this._roboticsOpsGovernanceService.GetRuleProcessor<GovernanceWorkflowConfig>().ProcessCategoryConfig(workflowConfig);
        }
    }
}
