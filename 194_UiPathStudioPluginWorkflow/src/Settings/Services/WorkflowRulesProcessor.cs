/*
 * Turns a governance rules response into a GovernanceWorkflowConfig, and turns such a config back
 * into a JObject keyed by the same rule ids. ProcessRules converts response.Data to a JObject and
 * looks up each id. It passes each token, or null when the key is absent, to a private handler
 * that writes one property of a fresh config. Each setting has a value rule followed by a paired
 * allow-edit rule. ProcessCategoryConfig walks the same properties the other way, merging each
 * value under its id. The handlers share only the config object passed to them, and no state is
 * kept between calls.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Studio.Orchestrator.RoboticsOps.Model;
using UiPath.Studio.Plugin.Workflow.Settings.Models;
using UiPath.Studio.Governance;
using UiPath.Studio.Governance.Models;
using UiPath.Studio.Governance.Services;
using UiPath.Studio.Governance.Utils;
using UiPath.Project;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Settings.Services
{
    /// <summary>
    /// Holds only constants and methods that work on their arguments, so one instance can serve any
    /// number of calls.
    /// </summary>
    internal class WorkflowRulesProcessor : IRuleProcessor
    {
        /// <summary>
        /// Suffix that each AllowEditRuleId below repeats after its base id; for example,
        /// project-path plus -allow-edit gives project-path-allow-edit.
        /// </summary>
        const string AllowEdit = "-allow-edit";

        /// <summary>
        /// Rule ids are JSON property names in both directions: ProcessRules reads them from the
        /// response data and ProcessCategoryConfig writes them out, so renaming one changes what is
        /// read and what is written.
        /// </summary>
        internal const string DockedAnnotationsRuleId = "create-docked-annotations";
        internal const string DockedAnnotationsAllowEditRuleId = "create-docked-annotations-allow-edit";

        internal const string AnalyzeOnPublishRuleId = "enforce-analyzer-before-publish";
        internal const string AnalyzeOnPublishAllowEditRuleId = "enforce-analyzer-before-publish-allow-edit";

        internal const string AnalyzeOnRunRuleId = "enforce-analyzer-before-run";
        internal const string AnalyzeOnRunAllowEditRuleId = "enforce-analyzer-before-run-allow-edit";

        internal const string IsCollapsedViewSlimRuleId = "is-collapsed-view-slim";
        internal const string IsCollapsedViewSlimAllowEditRuleId = "is-collapsed-view-slim-allow-edit";

        internal const string AnalyzeRpaXamlsOnlyRuleId = "analyze-rpa-xamls-only";
        internal const string AnalyzeRpaXamlsOnlyAllowEditRuleId = "analyze-rpa-xamls-only-allow-edit";

        internal const string ModernBehaviorRuleId = "modern-behavior";
        internal const string ModernBehaviorAllowEditRuleId = "modern-behavior-allow-edit";

        internal const string ObjectRepositoryEnforcedRuleId = "object-repository-enforced";
        internal const string ObjectRepositoryEnforcedAllowEditRuleId = "object-repository-enforced-allow-edit";

        /// <summary>
        /// The value rules from here down carry strings: the language enum name, an analyzer rule
        /// path, a project folder or a publish URL. The value rules above carry booleans.
        /// </summary>
        internal const string DefaultProjectLanguageRuleId = "default-project-language";
        internal const string DefaultProjectLanguageAllowEditRuleId = "default-project-language-allow-edit";
        internal const string AdditionalAnalyzerRulePathRuleId = "additional-analyzer-rule-path";
        internal const string AdditionalAnalyzerRulePathAllowEditRuleId = "additional-analyzer-rule-path-allow-edit";

        internal const string DefaultProjectFolderRuleId = "project-path";
        internal const string DefaultProjectFolderAllowEditRuleId = "project-path-allow-edit";
        internal const string DefaultProcessPublishUrlRuleId = "publish-process-url";
        internal const string DefaultProcessPublishUrlAllowEditRuleId = "publish-process-url-allow-edit";
        internal const string DefaultLibraryPublishUrlRuleId = "publish-library-url";
        internal const string DefaultLibraryPublishUrlAllowEditRuleId = "publish-library-url-allow-edit";
        internal const string DefaultTemplatePublishUrlRuleId = "publish-templates-url";
        internal const string DefaultTemplatePublishUrlAllowEditRuleId = "publish-templates-url-allow-edit";

        /// <summary>
        /// Only the ids listed here are looked up, so any other keys in the response data are
        /// ignored.
        /// </summary>
        public T ProcessRules<T>(RoboticsOpsResponse response) where T : GovernanceCategoryConfig
        {
            // Starts from a new config, so any rule that is missing, or never reached because an
            // earlier handler threw, keeps that type's default.
            var result = new GovernanceWorkflowConfig();
            // This conversion runs before the try block, so if response.Data does not serialize to
            // a JSON object, the exception reaches the caller untraced. Indexing a missing key on
            // the JObject yields null, and the handlers receive that null.
            var ruleData = JObject.FromObject(response.Data);

            try
            {
                // Each pair sets the value first, then its allow-edit flag. The pairs touch
                // separate properties, so their order matters only when one throws: everything set
                // before the throwing call stays, and everything after keeps its default.
                ProcessWorkflowDockedAnnotations(ruleData[DockedAnnotationsRuleId], result);
                ProcessWorkflowDockedAnnotationsAllowEdit(ruleData[DockedAnnotationsAllowEditRuleId], result);

                ProcessWorkflowAnalyzeOnPublish(ruleData[AnalyzeOnPublishRuleId], result);
                ProcessWorkflowAnalyzeOnPublishAllowEdit(ruleData[AnalyzeOnPublishAllowEditRuleId], result);

                ProcessWorkflowAnalyzeOnRun(ruleData[AnalyzeOnRunRuleId], result);
                ProcessWorkflowAnalyzeOnRunAllowEdit(ruleData[AnalyzeOnRunAllowEditRuleId], result);

                ProcessWorkflowIsCollapsedViewSlim(ruleData[IsCollapsedViewSlimRuleId], result);
                ProcessWorkflowIsCollapsedViewSlimAllowEdit(ruleData[IsCollapsedViewSlimAllowEditRuleId], result);

                ProcessWorkflowAnalyzeRpaXamlsOnly(ruleData[AnalyzeRpaXamlsOnlyRuleId], result);
                ProcessWorkflowAnalyzeRpaXamlsOnlyAllowEdit(ruleData[AnalyzeRpaXamlsOnlyAllowEditRuleId], result);

                ProcessWorkflowModernBehavior(ruleData[ModernBehaviorRuleId], result);
                ProcessWorkflowModernBehaviorAllowEdit(ruleData[ModernBehaviorAllowEditRuleId], result);

                ProcessWorkflowObjectRepositoryEnforced(ruleData[ObjectRepositoryEnforcedRuleId], result);
                ProcessWorkflowObjectRepositoryEnforcedAllowEdit(ruleData[ObjectRepositoryEnforcedAllowEditRuleId], result);

                // ToObject on an enum name the type lacks, or the parameter cast, can throw here.
                // If so, the folder and URL rules below are never read and keep their defaults.
                ProcessWorkflowDefaultProjectLanguage(ruleData[DefaultProjectLanguageRuleId], result);
                ProcessWorkflowDefaultProjectLanguageAllowEdit(ruleData[DefaultProjectLanguageAllowEditRuleId], result);

                ProcessWorkflowAdditionalAnalyzerRulePath(ruleData[AdditionalAnalyzerRulePathRuleId], result);
                ProcessWorkflowAdditionalAnalyzerRulePathAllowEdit(ruleData[AdditionalAnalyzerRulePathAllowEditRuleId], result);

                ProcessWorkflowDefaultProjectFolder(ruleData[DefaultProjectFolderRuleId], result);
                ProcessWorkflowDefaultProjectFolderAllowEdit(ruleData[DefaultProjectFolderAllowEditRuleId], result);

                ProcessWorkflowDefaultProcessPublishUrl(ruleData[DefaultProcessPublishUrlRuleId], result);
                ProcessWorkflowDefaultProcessPublishUrlAllowEdit(ruleData[DefaultProcessPublishUrlAllowEditRuleId], result);

                ProcessWorkflowDefaultLibraryPublishUrl(ruleData[DefaultLibraryPublishUrlRuleId], result);
                ProcessWorkflowDefaultLibraryPublishUrlAllowEdit(ruleData[DefaultLibraryPublishUrlAllowEditRuleId], result);

                ProcessWorkflowDefaultTemplatePublishUrl(ruleData[DefaultTemplatePublishUrlRuleId], result);
                ProcessWorkflowDefaultTemplatePublishUrlAllowEdit(ruleData[DefaultTemplatePublishUrlAllowEditRuleId], result);
            }
            catch (Exception ex)
            {
                // Failures go to the Trace extension, tagged with the class and method name, and
                // are then swallowed, so the caller gets a partly filled config instead of an
                // exception.
                ex.Trace($"{nameof(WorkflowRulesProcessor)}.{nameof(ProcessRules)}");
            }
            
            // Convert.ChangeType hands the built config back as T. It runs outside the try, so a T
            // the config cannot convert to throws to the caller.
            return (T)Convert.ChangeType(result, typeof(T));
        }

        /// <summary>
        /// Builds the JSON in the direction opposite to ProcessRules, using the same rule ids as
        /// keys.
        /// </summary>
        public JObject ProcessCategoryConfig<T>(T config) where T : GovernanceCategoryConfig
        {
            var rulesSettings = new JObject();
            var jsonMergeSettings = new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Union };
            // Convert.ChangeType returns null for a null config, and the check below turns that
            // into an empty JObject. A config that cannot convert throws InvalidCastException, and
            // nothing here catches it.
            var workflowSettings = (GovernanceWorkflowConfig)Convert.ChangeType(config, typeof(GovernanceWorkflowConfig));

            if (workflowSettings != null)
            {
                rulesSettings.MergeValueIn(DockedAnnotationsRuleId, workflowSettings.DockedAnnotations);
                // Allow-edit flags are read from the Param objects, so each of them must be
                // non-null on the config passed in; a null one throws a NullReferenceException at
                // its line.
                rulesSettings.MergeValueIn(DockedAnnotationsAllowEditRuleId, workflowSettings.DockedAnnotationsParam.AllowEdit);

                rulesSettings.MergeValueIn(AnalyzeOnRunRuleId, workflowSettings.AnalyzeOnRun);
                rulesSettings.MergeValueIn(AnalyzeOnRunAllowEditRuleId, workflowSettings.AnalyzeOnRunParam.AllowEdit);

                rulesSettings.MergeValueIn(AnalyzeOnPublishRuleId, workflowSettings.AnalyzeOnPublish);
                rulesSettings.MergeValueIn(AnalyzeOnPublishAllowEditRuleId, workflowSettings.AnalyzeOnPublishParam.AllowEdit);

                rulesSettings.MergeValueIn(IsCollapsedViewSlimRuleId, workflowSettings.IsCollapsedViewSlim);
                rulesSettings.MergeValueIn(IsCollapsedViewSlimAllowEditRuleId, workflowSettings.IsCollapsedViewSlimParam.AllowEdit);

                rulesSettings.MergeValueIn(AnalyzeRpaXamlsOnlyRuleId, workflowSettings.AnalyzeRpaXamlsOnly);
                rulesSettings.MergeValueIn(AnalyzeRpaXamlsOnlyAllowEditRuleId, workflowSettings.AnalyzeRpaXamlsOnlyParam.AllowEdit);

                rulesSettings.MergeValueIn(ModernBehaviorRuleId, workflowSettings.ModernBehavior);
                rulesSettings.MergeValueIn(ModernBehaviorAllowEditRuleId, workflowSettings.ModernBehaviorParam.AllowEdit);

                rulesSettings.MergeValueIn(ObjectRepositoryEnforcedRuleId, workflowSettings.ObjectRepositoryEnforced);
                rulesSettings.MergeValueIn(ObjectRepositoryEnforcedAllowEditRuleId, workflowSettings.ObjectRepositoryEnforcedParam.AllowEdit);

                // The language is written as its enum name via ToString, or null when unset.
                // ProcessWorkflowDefaultProjectLanguage reads that name back with ToObject.
                rulesSettings.MergeValueIn(DefaultProjectLanguageRuleId, workflowSettings.DefaultProjectLanguage?.ToString());
                // As when reading, DefaultProjectLanguageParam is cast to
                // GovernedParameter<ExpressionLanguage?> to reach AllowEdit. The cast throws
                // InvalidCastException if the runtime object is another type.
                rulesSettings.MergeValueIn(DefaultProjectLanguageAllowEditRuleId, ((GovernedParameter<ExpressionLanguage?>)workflowSettings.DefaultProjectLanguageParam).AllowEdit);
                // Path, folder and URL settings are passed as plain strings, null when unset.
                rulesSettings.MergeValueIn(AdditionalAnalyzerRulePathRuleId, workflowSettings.AdditionalAnalyzerRulePath);
                rulesSettings.MergeValueIn(AdditionalAnalyzerRulePathAllowEditRuleId, workflowSettings.AdditionalAnalyzerRulePathParam.AllowEdit);
                rulesSettings.MergeValueIn(DefaultProjectFolderRuleId, workflowSettings.DefaultProjectFolder);
                rulesSettings.MergeValueIn(DefaultProjectFolderAllowEditRuleId, workflowSettings.DefaultProjectFolderParam.AllowEdit);
                rulesSettings.MergeValueIn(DefaultProcessPublishUrlRuleId, workflowSettings.DefaultProcessPublishUrl);
                rulesSettings.MergeValueIn(DefaultProcessPublishUrlAllowEditRuleId, workflowSettings.DefaultProcessPublishUrlParam.AllowEdit);
                rulesSettings.MergeValueIn(DefaultLibraryPublishUrlRuleId, workflowSettings.DefaultLibraryPublishUrl);
                rulesSettings.MergeValueIn(DefaultLibraryPublishUrlAllowEditRuleId, workflowSettings.DefaultLibraryPublishUrlParam.AllowEdit);
                rulesSettings.MergeValueIn(DefaultTemplatePublishUrlRuleId, workflowSettings.DefaultTemplatePublishUrl);
                rulesSettings.MergeValueIn(DefaultTemplatePublishUrlAllowEditRuleId, workflowSettings.DefaultTemplatePublishUrlParam.AllowEdit);
            }

            return rulesSettings;
        }

        private void ProcessWorkflowDefaultProjectLanguage(JToken rule, GovernanceWorkflowConfig config)
        {
            // Both a missing key and an explicit JSON null give null: the first because rule is
            // null, the second because JValue.ToString returns an empty string for a null value.
            // Any other token goes through ToObject, which maps an enum name such as one written
            // by ProcessCategoryConfig onto ExpressionLanguage and throws for a name the enum
            // lacks.
            config.DefaultProjectLanguage = !string.IsNullOrEmpty((rule)?.ToString()) ? rule?.ToObject<ExpressionLanguage>() : null;
        }

        /// <summary>
        /// The parameter is cast before AllowEdit is set, while the flag itself comes from the same
        /// bool evaluator used by every other allow-edit rule.
        /// </summary>
        private void ProcessWorkflowDefaultProjectLanguageAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            ((GovernedParameter<ExpressionLanguage?>)config.DefaultProjectLanguageParam).AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        /// <summary>
        /// Value rules for the boolean settings use the nullable evaluator, so these properties can
        /// end up null. Their allow-edit partners use the plain bool evaluator and always receive a
        /// bool.
        /// </summary>
        private static void ProcessWorkflowObjectRepositoryEnforced(JToken rule, GovernanceWorkflowConfig config)
        {
            config.ObjectRepositoryEnforced = RulesProcessorUtils.EvalutateNullableBoolRule(rule);
        }

        /// <summary>
        /// Every allow-edit handler has this shape: the token, or null for a missing key, goes to
        /// EvalutateBoolRule, and the result is stored on the matching Param object's AllowEdit.
        /// </summary>
        private static void ProcessWorkflowObjectRepositoryEnforcedAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            config.ObjectRepositoryEnforcedParam.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        private static void ProcessWorkflowModernBehavior(JToken rule, GovernanceWorkflowConfig config)
        {
            config.ModernBehavior = RulesProcessorUtils.EvalutateNullableBoolRule(rule);
        }

        private static void ProcessWorkflowModernBehaviorAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            config.ModernBehaviorParam.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        private static void ProcessWorkflowAnalyzeRpaXamlsOnly(JToken rule, GovernanceWorkflowConfig config)
        {
            config.AnalyzeRpaXamlsOnly = RulesProcessorUtils.EvalutateNullableBoolRule(rule);
        }

        private static void ProcessWorkflowAnalyzeRpaXamlsOnlyAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            config.AnalyzeRpaXamlsOnlyParam.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        private static void ProcessWorkflowIsCollapsedViewSlim(JToken rule, GovernanceWorkflowConfig config)
        {
            config.IsCollapsedViewSlim = RulesProcessorUtils.EvalutateNullableBoolRule(rule);
        }

        private static void ProcessWorkflowIsCollapsedViewSlimAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            config.IsCollapsedViewSlimParam.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        private static void ProcessWorkflowAnalyzeOnRun(JToken rule, GovernanceWorkflowConfig config)
        {
            config.AnalyzeOnRun = RulesProcessorUtils.EvalutateNullableBoolRule(rule);
        }

        private static void ProcessWorkflowAnalyzeOnRunAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            config.AnalyzeOnRunParam.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        private static void ProcessWorkflowAnalyzeOnPublish(JToken rule, GovernanceWorkflowConfig config)
        {
            config.AnalyzeOnPublish = RulesProcessorUtils.EvalutateNullableBoolRule(rule);
        }

        private static void ProcessWorkflowAnalyzeOnPublishAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            config.AnalyzeOnPublishParam.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        /// <summary>
        /// DockedAnnotations is the first rule ProcessRules handles, so it is set even when a later
        /// handler throws.
        /// </summary>
        private static void ProcessWorkflowDockedAnnotations(JToken rule, GovernanceWorkflowConfig config)
        {
            config.DockedAnnotations = RulesProcessorUtils.EvalutateNullableBoolRule(rule);
        }

        private static void ProcessWorkflowDockedAnnotationsAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            config.DockedAnnotationsParam.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        /// <summary>
        /// Copied as raw text without parsing. A missing key gives null, an explicit JSON null
        /// gives an empty string, a string token gives its contents without quotes, and a
        /// non-string token such as an object gives its JSON text.
        /// </summary>
        private static void ProcessWorkflowAdditionalAnalyzerRulePath(JToken rule, GovernanceWorkflowConfig config)
        {
            config.AdditionalAnalyzerRulePath = rule?.ToString();
        }

        private static void ProcessWorkflowAdditionalAnalyzerRulePathAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            config.AdditionalAnalyzerRulePathParam.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        /// <summary>
        /// Same text copy as the analyzer rule path. A missing key leaves null here, because
        /// ProcessRules always builds a fresh config rather than updating an earlier one.
        /// </summary>
        private static void ProcessWorkflowDefaultProjectFolder(JToken rule, GovernanceWorkflowConfig config)
        {
            config.DefaultProjectFolder = rule?.ToString();
        }

        private static void ProcessWorkflowDefaultProjectFolderAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            config.DefaultProjectFolderParam.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        /// <summary>
        /// Stores whatever text the token holds; the value is not parsed as a Uri here. The library
        /// and template URL handlers below do the same copy.
        /// </summary>
        private static void ProcessWorkflowDefaultProcessPublishUrl(JToken rule, GovernanceWorkflowConfig config)
        {
            config.DefaultProcessPublishUrl = rule?.ToString();
        }

        private static void ProcessWorkflowDefaultProcessPublishUrlAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            config.DefaultProcessPublishUrlParam.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        private static void ProcessWorkflowDefaultLibraryPublishUrl(JToken rule, GovernanceWorkflowConfig config)
        {
            config.DefaultLibraryPublishUrl = rule?.ToString();
        }

        private static void ProcessWorkflowDefaultLibraryPublishUrlAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            config.DefaultLibraryPublishUrlParam.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        private static void ProcessWorkflowDefaultTemplatePublishUrl(JToken rule, GovernanceWorkflowConfig config)
        {
            config.DefaultTemplatePublishUrl = rule?.ToString();
        }

        /// <summary>
        /// This is the last handler ProcessRules calls, so it runs only when every earlier handler
        /// has completed without throwing.
        /// </summary>
        private static void ProcessWorkflowDefaultTemplatePublishUrlAllowEdit(JToken rule, GovernanceWorkflowConfig config)
        {
            config.DefaultTemplatePublishUrlParam.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }
    }
}
