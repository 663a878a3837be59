using Newtonsoft.Json.Linq;
using UiPath.Project;
using UiPath.Studio.Orchestrator.RoboticsOps.Model;
using UiPath.Studio.Plugin.Workflow.Settings.Models;
using UiPath.Studio.Plugin.Workflow.Settings.Services;
using Xunit;

namespace Enterprise.Tests.P194
{
    /// <summary>The workflow category of a governance policy: read into the workflow settings and written back as rules.</summary>
    public class B3_WorkflowGovernanceRulesTests
    {
        [Fact]
        public void A_policy_sets_each_rule_and_its_allow_edit_flag_leaves_absent_rules_unset_and_is_written_back_under_the_same_ids()
        {
            var policy = new RoboticsOpsResponse
            {
                PolicyName = "workflow",
                Data = JObject.Parse(@"{ 'modern-behavior': true, 'modern-behavior-allow-edit': false, 'analyze-rpa-xamls-only': 'false',
                                         'default-project-language': 'CSharp', 'default-project-language-allow-edit': true, 'project-path': 'C:\\Robots' }"),
            };
            var processor = new WorkflowRulesProcessor();

            var config = processor.ProcessRules<GovernanceWorkflowConfig>(policy);

            Assert.True(config.ModernBehavior);
            Assert.False(config.ModernBehaviorParam.AllowEdit);
            Assert.False(config.AnalyzeRpaXamlsOnly);
            Assert.Null(config.DockedAnnotations);
            Assert.Equal(ExpressionLanguage.CSharp, config.DefaultProjectLanguage);
            Assert.Equal(@"C:\Robots", config.DefaultProjectFolder);
            Assert.Null(config.DefaultProcessPublishUrl);

            var rules = processor.ProcessCategoryConfig(config);

            Assert.True(rules["modern-behavior"].Value<bool>());
            Assert.False(rules["modern-behavior-allow-edit"].Value<bool>());
            Assert.Equal("CSharp", rules["default-project-language"].Value<string>());
            Assert.True(rules["default-project-language-allow-edit"].Value<bool>());
            Assert.Equal(@"C:\Robots", rules["project-path"].Value<string>());
            Assert.Equal(JTokenType.Null, rules["create-docked-annotations"].Type);
        }

        [Fact]
        public void A_language_that_is_no_expression_language_stops_the_rules_after_it_and_the_settings_read_before_are_kept()
        {
            var policy = new RoboticsOpsResponse
            {
                Data = JObject.Parse(@"{ 'modern-behavior': true, 'default-project-language': 'Cobol', 'project-path': 'C:\\Robots' }"),
            };

            var config = new WorkflowRulesProcessor().ProcessRules<GovernanceWorkflowConfig>(policy);

            Assert.True(config.ModernBehavior);
            Assert.Null(config.DefaultProjectLanguage);
            Assert.Null(config.DefaultProjectFolder);
        }
    }
}
