/*
 * Provides a fixed Robotics Ops policy response for tests, both as raw JSON text and as a
 * `RoboticsOpsResponse` that `JsonConvert.DeserializeObject` builds from that text. The text holds
 * a few top-level policy fields plus a `data` object of Studio settings, where most settings come
 * in pairs of a value and a matching `-allow-edit` flag. `Response` is computed once from
 * `JsonResponse` when the class is initialized, so both members describe the same policy only as
 * long as `JsonResponse` is not reassigned.
 */
using UiPath.Studio.Orchestrator.RoboticsOps.Model;
using Newtonsoft.Json;

namespace UiPath.Studio.Orchestrator.Tests.RoboticsOps
{
    /// <summary>
    /// Static, so every test reads the same field and the same deserialized object instead of
    /// building its own.
    /// </summary>
    public static class DummyRoboticsOpsResponseFactory
    {
        /// <summary>
        /// Must stay declared above `Response`, because static initializers run in textual order
        /// and `Response` reads this field while being initialized. The `data` object mixes scalar
        /// flags, nested objects (repository config, allowed frameworks, experimental features) and
        /// arrays: one repository, two package feeds, two embedded rules and one counter. The first
        /// rule is disabled and has a parameter that uses its default value and carries no value
        /// key. `instrumentation-keys` is a single semicolon-separated string, and
        /// `activities-manager-hidden-activities` is a single comma-separated string with uneven
        /// spacing around the commas.
        /// </summary>
        public static string JsonResponse = @"
            {
              ""availability"": 30,
              ""signature"": ""abcs=/c"",
              ""policy-name"": ""RoboticsOpsPolicy"",   
              ""LastUpdatedUtc"":""9999-09-17T16:31:40.406144Z"",
              ""data"":{
                ""telemetry-redirection-options"": {
                    ""instrumentation-keys"": 
                    ""key1;key2""},
                 ""enforce-analyzer-before-publish"":true,
                 ""enforce-analyzer-before-publish-allow-edit"":true,
                 ""enforce-analyzer-before-push"":true,
                 ""enforce-analyzer-before-push-allow-edit"":true,
                 ""enforce-analyzer-before-run"":true,
                 ""enforce-analyzer-before-run-allow-edit"":true,
                 ""enforce-checkin-before-publish"":true,
                 ""enforce-checkin-before-publish-allow-edit"":true,
                 ""enforce-release-notes"":true,
                 ""enforce-repositories-config"": {
                    ""AllowSaveLocal"": true,
                    ""AllowEditRepositories"": true,
                    ""enforce-repositories-config-allow-save-local"": true,
                    ""enforce-repositories-config-allow-edit-repositories"": true,
                    ""enforce-repositories-config-repositories"": [
                    {
                        ""enforce-repositories-config-repository-default-folder"": ""DefaultFolder1"",
                        ""enforce-repositories-config-repository-name"": ""RepositoryName1"",
                        ""enforce-repositories-config-repository-url"": ""https://url1"",
                        ""enforce-repositories-config-repository-source-control-type"": ""Git""
                    }]
                 },
                 ""is-collapsed-view-slim"":true,
                 ""is-collapsed-view-slim-allow-edit"":true,
                 ""analyze-rpa-xamls-only"":true,
                 ""analyze-rpa-xamls-only-allow-edit"":true,
                 ""modern-behavior"":true,
                 ""modern-behavior-allow-edit"":true,
                 ""object-repository-enforced"":true,
                 ""object-repository-enforced-allow-edit"":true,
                 ""default-project-language"":""VisualBasic"",
                 ""default-project-language-allow-edit"":""true"",
                 ""default-project-framework"": ""Classic"",
                 ""default-project-framework-allow-edit"":true,
                 ""allowed-project-frameworks"": {
                    ""Classic"": true,
                    ""Modern"": true,
                    ""CrossPlatform"": true
                 },
                 ""create-docked-annotations"":true,
                 ""create-docked-annotations-allow-edit"":true,
                 ""show-data-manager-only"":true,
                 ""show-data-manager-only-allow-edit"":true,
                 ""additional-analyzer-rule-path"":""test-path"",
                 ""additional-analyzer-rule-path-allow-edit"":true,
                 ""feedback-enabled"":true,
                 ""hide-starting-screen"":true,
                 ""send-ui-descriptors"":true,
                 ""send-ui-descriptors-allow-edit"":true,
                 ""core-allow-edit"":true,
                 ""experimental-features-dictionary"":{
                    ""UseEnhancedExpressionTextBox"": true
                 },
                 ""user-enable-feeds"":true,
                 ""user-add-feeds"":true,
                 ""use-smart-file-paths"":true,
                 ""use-smart-file-paths-allow-edit"":true,
                 ""append-orchestrator-feeds"":true,
                 ""default-package-source"":[
                    {
                       ""is-enabled-default-package-source"":true,
                       ""default-package-source-name"":""feed1"",
                       ""default-package-source-source"":""source1""
                    },
                    {
                       ""is-enabled-default-package-source"":true,
                       ""default-package-source-name"":""feed2"",
                       ""default-package-source-source"":""source2""
                    }
                 ],
                 ""analyzer-allow-edit"":true,
                 ""referenced-rules-config-file"":""test-config-file"",
                 ""embedded-rules-config-rules"":[
                    {
                       ""is-enabled-embedded-rules-config-rules"":false,
                       ""code-embedded-rules-config-rules"":""code2"",
                       ""default-action"":""Verbose"",
                       ""parameters-embedded-rules-config-rules"":[
                          {
                             ""key-embedded-rules-config-rules"":""keyR2"",
                             ""value-use-default-value-rules"":false,
                             ""value-embedded-rules-config-rules"":""valueR2""
                          },
                          {
                             ""key-embedded-rules-config-rules"":""keyR22"",
                             ""value-use-default-value-rules"":true
                          }
                       ]
                    },
                    {
                       ""is-enabled-embedded-rules-config-rules"":true,
                       ""code-embedded-rules-config-rules"":""code1"",
                       ""default-action"":""Off"",
                       ""parameters-embedded-rules-config-rules"":[
                          {
                             ""key-embedded-rules-config-rules"":""keyR1"",
                             ""value-embedded-rules-config-rules"":""valueR1""
                          }
                       ]
                    }
                 ],
                 ""embedded-rules-config-counter"":[
                    {
                       ""is-enabled-embedded-rules-config-counter"":true,
                       ""code-embedded-rules-config-counter"":""counter1"",
                       ""parameters-embedded-rules-config-counter"":[
                          {
                             ""key-embedded-rules-config-counter"":""keyC1"",
                             ""value-use-default-value-counter"":false,
                             ""value-embedded-rules-config-counter"":""valueC1""
                          },
                          {
                             ""key-embedded-rules-config-counter"":""keyC11"",
                             ""value-use-default-value-counter"":true
                          }
                       ]
                    }
                 ],
                 ""submit"":true,
                 ""use-connection-service"":true,
                 ""use-connection-service-allow-edit"":true,
                 ""activities-manager-allow-show-developer"":true,
                 ""activities-manager-hidden-activities"":""activityName1 , activityName2,  activityName3"",
                 ""enable-activity-online-recommendations"":true,
                 ""enable-activity-online-recommendations-allow-edit"":true,
                 ""export-analyzer-results"":true,
                 ""export-analyzer-results-allow-edit"":true,
                 ""project-path"":""path"",
                 ""project-path-allow-edit"":true,
                 ""default-pip-type"":""SecondaryDesktop"",
                 ""default-pip-type-allow-edit"":""true"",
                 ""display-legacy-framework-deprecation"":""true"",
                 ""compiler-optimizations"":true,
                 ""compiler-optimizations-allow-edit"":true,
               }
            }
        ";
        
        /// <summary>
        /// Deserialized once and cached by the getter-only auto-property. Reassigning
        /// `JsonResponse` afterwards does not change this object. Tests that mutate the returned
        /// instance affect every later reader of `Response`.
        /// </summary>
        public static RoboticsOpsResponse Response { get; } =  JsonConvert.DeserializeObject<RoboticsOpsResponse>(JsonResponse);
    }
}
