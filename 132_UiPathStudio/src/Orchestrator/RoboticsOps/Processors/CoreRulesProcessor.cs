/*
 * Converts the core governance section between JSON and a GovernanceCoreConfig. ProcessRules reads
 * the allow-edit rule and the experimental features dictionary from the response data.
 * ProcessCategoryConfig writes a config back to JSON under the same two rule ids.
 */
using System;
using UiPath.Shared;
using UiPath.Studio.Core.Settings.Governance;
using UiPath.Studio.Governance.Models;
using UiPath.Studio.Governance.Utils;
using UiPath.Studio.Orchestrator.RoboticsOps.Model;
using Newtonsoft.Json.Linq;
using UiPath.Studio.Governance.Services;

namespace UiPath.Studio.Orchestrator.RoboticsOps.Processors
{
    public class CoreRulesProcessor : IRuleProcessor
    {
        internal const string AllowEditRuleId = "core-allow-edit";
        internal const string ExperimentalFeaturesDictionaryRuleId = "experimental-features-dictionary";

        /// <summary>
        /// The response data is turned into a JObject, and each rule is looked up by its id; a rule
        /// id that is absent gives a null token.
        /// </summary>
        public T ProcessRules<T>(RoboticsOpsResponse response) where T : GovernanceCategoryConfig
        {
            var config = new GovernanceCoreConfig();
            var data = JObject.FromObject(response.Data);

            // A failure is traced and swallowed, so the caller gets the config with whatever rules
            // were already applied.
            try
            {
                ProcessCoreAllowEdit(data[AllowEditRuleId], config);
                ProcessCoreExperimentalFeaturesDictionary(data[ExperimentalFeaturesDictionaryRuleId], config);
            }
            catch (Exception e)
            {
                e.Trace("CoreRulesProcessor.ProcessRules");
            }

            // we know the config is GovernanceCoreConfig because it was initialized to such an instance
            return (T) Convert.ChangeType(config, typeof(T));
        }

        public JObject ProcessCategoryConfig<T>(T config) where T : GovernanceCategoryConfig
        {
            var jtoken = new JObject();
            // Union array handling combines arrays on merge instead of replacing them.
            var mergeConfig = new JsonMergeSettings() {MergeArrayHandling = MergeArrayHandling.Union};

            // we know the config is GovernanceCoreConfig because it should be the same type as the one returned from ProcessRules<T>
            var coreConfig = (GovernanceCoreConfig) Convert.ChangeType(config, typeof(GovernanceCoreConfig));
            if (coreConfig != null)
            {
                // AllowEdit is written under the same key ProcessRules reads it from.
                jtoken.MergeValueIn(AllowEditRuleId, coreConfig.AllowEdit);
                jtoken.Merge(ProcessExperimentalFeaturesDictionaryFromCategoryConfig(coreConfig), mergeConfig);
            }

            return jtoken;
        }

        static void ProcessCoreAllowEdit(JToken rule, GovernanceCoreConfig config)
        {
            config.AllowEdit = RulesProcessorUtils.EvalutateBoolRule(rule);
        }

        static void ProcessCoreExperimentalFeaturesDictionary(JToken rules, GovernanceCoreConfig config)
        {
            // A missing section leaves ExperimentalFeaturesDictionary as the new config set it.
            if (rules == null)
            {
                return;
            }

            config.ExperimentalFeaturesDictionary = new System.Collections.Generic.Dictionary<string, bool>();

            // Each child is cast to JProperty, so the section is expected to be an object;
            // {"FeatureA": x} adds FeatureA mapped to the evaluated x. JObject property names are
            // unique, so Add meets no duplicate keys.
            foreach (var coreElement in rules)
            {
                var jprop = (JProperty) coreElement;
                config.ExperimentalFeaturesDictionary.Add(jprop.Name, RulesProcessorUtils.EvalutateBoolRule(jprop.Value));
            }
        }

        /// <summary>
        /// Builds the nested object, so FeatureA→true gives {"experimental-features-dictionary":
        /// {"FeatureA": true}}; an empty dictionary still produces the key with an empty object.
        /// </summary>
        static JObject ProcessExperimentalFeaturesDictionaryFromCategoryConfig(GovernanceCoreConfig config)
        {
            var jtoken = new JObject();
            var jcontentToken = new JObject();
            jtoken[ExperimentalFeaturesDictionaryRuleId] = jcontentToken;

            foreach (var feature in config.ExperimentalFeaturesDictionary)
            {
                jcontentToken[feature.Key] = feature.Value;
            }

            return jtoken;
        }
    }
}
