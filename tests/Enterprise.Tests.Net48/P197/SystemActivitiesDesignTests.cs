extern alias P197;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using P197::UiPath.Activities.System.Design;
using P197::UiPath.Activities.System.Design.ApiRegistration;
using P197::UiPath.Activities.System.Design.Rules;
using P197::UiPath.Core.Activities.Design.ViewModels;
using UiPath.Activities.Api.Base;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Analyzer.Rules;
using UiPath.Studio.Activities.Api.Settings;
using UiPath.Studio.Analyzer.Models;
using Xunit;
using ArgumentDirection = UiPath.Studio.Analyzer.Models.ArgumentDirection;

namespace Enterprise.Tests.P197
{
    public class SystemActivitiesDesignTests
    {
        [Fact]
        public void SavedForLater_ReportsUnusedValuesAndValuesReadBeforeTheyAreSaved()
        {
            var workflow = Workflow(Activity("Sequence",
                Activity("Save", Arg(ArgumentDirection.Out, "Saved.Values(Of String)(\"Unused\")")),
                Activity("Read", Arg(ArgumentDirection.In, "Saved.Values(Of String)(\"Late\")")),
                Activity("Write", Arg(ArgumentDirection.Out, "Saved.Values(Of String)(\"Late\")")),
                Activity("Orphan", Arg(ArgumentDirection.In, "Saved.Values(Of Int32)(\"Never\")"))));

            var unused = UnusedSavedForLaterRule.Get(new DesignApi());
            Assert.Equal(new[] { "Unused" }, unused.Inspector(workflow, unused).Messages.Select(m => m.Contains("Unused") ? "Unused" : m));

            var uninitialized = UninitializedSavedForLaterRule.Get(new DesignApi());
            var messages = uninitialized.Inspector(workflow, uninitialized).Messages;
            Assert.Equal(2, messages.Count);
            Assert.Contains(messages, m => m.Contains("Late") && m.Contains("Read") && m.Contains("before"));
            Assert.Contains(messages, m => m.Contains("Never") && m.Contains("never saved"));
        }

        [Fact]
        public void GetResult_TurnsMessagesIntoAnErrorWithTheRulesLevelAndHelpLink()
        {
            var rule = UnusedSavedForLaterRule.Get(new DesignApi());
            rule.ErrorLevel = System.Diagnostics.TraceLevel.Error;
            P197::UiPath.Studio.Activities.Api.Analyzer.Rules.RuleExtensions.WithDocumentationLinkIfSupported(rule, rule.Id, new DesignApi());
            Assert.Null(rule.DocumentationLink);
            P197::UiPath.Studio.Activities.Api.Analyzer.Rules.RuleExtensions.WithDocumentationLinkIfSupported(rule, rule.Id, new DesignApi("WorkflowAnalyzerV3"));
            var result = P197::UiPath.Studio.Activities.Api.Analyzer.Rules.RuleExtensions.GetResult(rule, new InspectionResult { Messages = new List<string> { "m" } });
            Assert.True(result.HasErrors);
            Assert.Equal(System.Diagnostics.TraceLevel.Error, result.ErrorLevel);
            Assert.Equal("https://docs.vendor.example/activities/lang-" + System.Globalization.CultureInfo.CurrentUICulture.Name.Replace("-", "_") + "/docs/st-usg-024", result.DocumentationLink);
            Assert.False(P197::UiPath.Studio.Activities.Api.Analyzer.Rules.RuleExtensions.GetResult(rule, new InspectionResult()).HasErrors);
        }

        [Fact]
        public void SettingsTab_PublishesEachActivitysSectionWithItsDefaults()
        {
            var api = new DesignApi();
            P197::UiPath.Activities.System.Design.Settings.Publish(api);
            Assert.Equal("UiPath.System.Activities", api.Category.Key);
            Assert.Equal(10, api.Sections.Count);
            Assert.Equal(3, ((SingleValueEditorDescription<int>)api.Editors.Single(e => e.Key.EndsWith("NumberOfRetries"))).DefaultValue);
            var level = (SingleValueSelectorDescription)api.Editors.Single(e => e.Key.EndsWith("LogMessage.Level"));
            Assert.Equal("Info", level.DefaultValue);
            Assert.Equal("KeepMatching", ((SingleValueSelectorDescription)api.Editors.Single(e => e.Key.EndsWith("FilterRowsMode"))).DefaultValue);
        }

        [Fact]
        public void SyntaxLanguage_TakesTheProjectsExpressionLanguage()
        {
            var api = new DesignApi("ProjectPropertiesV1");
            new SyntaxLanguageConfiguration().Initialize(api);
            Assert.Equal(P197::UiPath.Shared.Activities.Services.Language.CSharp, SyntaxLanguageConfiguration.SyntaxLanguage);
            Assert.Equal(P197::UiPath.Shared.Activities.Services.Language.CSharp, P197::UiPath.Shared.Activities.Services.ArgumentFactoryHelper.ProjectLanguage);
        }

        [Fact]
        public void RegexBuilder_JoinsThePartsAndGroupsThemForMatches()
        {
            var digits = new RegExPart(Constants.Digit, Constants.Exactly, 0) { OperationValue = @"\d", QuantifierFirstValue = "3" };
            var literal = new RegExPart(Constants.Literal, Constants.AtLeastOne, 1) { OperationValue = "ab", QuantifierFirstValue = "+" };
            var parts = new ObservableCollection<RegExPart> { digits, literal };
            Assert.Equal(@"\d{3}(?:ab)+", RegExUtils.UpdateFullExpression(parts, "IsMatch"));
            Assert.Equal(@"(\d{3})(?:ab)+", RegExUtils.UpdateFullExpression(parts, "Matches"));

            var positions = RegExUtils.GetFullMatchPositions("x123ab y", RegExUtils.UpdateFullExpression(parts, "IsMatch"), System.Text.RegularExpressions.RegexOptions.None);
            Assert.Equal(1, positions.Single().Start);
            Assert.Equal(6, positions.Single().End);
        }

        private static Model Activity(string type, params Model[] children) => new Model { Type = type, DisplayName = type.Split(',')[0], Children = children };

        private static Model Activity(string type, Argument argument) => new Model { Type = type, DisplayName = type, Arguments = new[] { argument } };

        private static Argument Arg(ArgumentDirection direction, string expression) => new Argument { Direction = direction, DefinedExpression = expression };

        private static WorkflowModel Workflow(Model root) => new WorkflowModel { Root = root };

        private sealed class DesignApi : IWorkflowDesignApi, IAnalyzerConfigurationService, IDesignSettingsService, IProjectPropertiesService
        {
            // The activity factory is not offered: its activities need System.Activities, which Mono lacks.
            public IActivityFactoryService ActivityFactory => null;
            public IWindowOperationsService WindowOperations => null;

            private readonly string[] _features;
            public readonly List<Rule> Rules = new List<Rule>();
            public readonly List<SettingsSection> Sections = new List<SettingsSection>();
            public readonly List<SettingDescriptionBase> Editors = new List<SettingDescriptionBase>();
            public SettingsCategory Category;

            public DesignApi(params string[] features) => _features = features;

            public IAnalyzerConfigurationService WorkflowAnalyzerConfigService => this;
            public IAccessProvider AccessProvider => null;
            public IDesignSettingsService Settings => this;
            public UiPath.Studio.Activities.Api.Mocking.IMockActivityService MockActivityService => null;
            public IProjectPropertiesService ProjectPropertiesService => this;
            public bool HasFeature(string feature) => _features.Contains(feature);
            public void AddRule<T>(Rule<T> rule) where T : IInspectionObject => Rules.Add(rule);
            public ExpressionLanguage GetExpressionLanguage() => ExpressionLanguage.CSharp;
            public bool TryGetValue<T>(string key, out T value) { value = default; return false; }
            public void AddCategory(SettingsCategory category) => Category = category;
            public void AddSection(SettingsCategory category, SettingsSection section) => Sections.Add(section);
            public void AddSetting(SettingsSection section, SettingDescriptionBase setting) => Editors.Add(setting);
        }

        private sealed class Model : IActivityModel
        {
            public string Id => DisplayName;
            public IWorkflowElement ImmediateParent => null;
            public IEnumerable<IExpressionModel> GetExpressions() => Arguments;
            public IEnumerable<IExpressionContainer> GetChildExpressionContainers() => Children;
            public string Type { get; set; }
            public string DisplayName { get; set; }
            public IReadOnlyCollection<IActivityModel> Children { get; set; } = new IActivityModel[0];
            public IReadOnlyCollection<IVariableModel> Variables => new IVariableModel[0];
            public IReadOnlyCollection<IVariableModel> DelegateArguments => new IVariableModel[0];
            public IReadOnlyCollection<IArgumentModel> Arguments { get; set; } = new IArgumentModel[0];
            public IReadOnlyCollection<IPropertyModel> Properties { get; set; } = new IPropertyModel[0];
            public IInspectionContext Context { get; set; }
        }

        private sealed class Argument : IArgumentModel
        {
            public string DisplayName { get; set; }
            public string Type => typeof(string).FullName;
            public string DefaultValue => null;
            public string DefinedExpression { get; set; }
            public ArgumentDirection Direction { get; set; }
            public bool HasLiteralExpression => false;
        }

        private sealed class Property : IPropertyModel
        {
            public string DisplayName { get; set; }
            public string DefinedExpression { get; set; }
            public IReadOnlyCollection<IArgumentModel> Arguments => new IArgumentModel[0];
            public IReadOnlyCollection<IPropertyModel> Properties => null;
        }

        private sealed class WorkflowModel : IWorkflowModel
        {
            public IActivityModel Root { get; set; }
            public IReadOnlyCollection<IArgumentModel> Arguments => new IArgumentModel[0];
            public IReadOnlyCollection<string> ImportedNamespaces => new string[0];
            public IProjectSummary Project => null;
            public string DisplayName => "Main";
        }

        private sealed class Context : IInspectionContext
        {
            public IProjectSummary Project { get; set; }
        }

        private sealed class Project : IProjectSummary
        {
            public string ExpressionLanguage => "VisualBasic";
            public IEnumerable<string> IgnoredFiles { get; set; }
        }
    }
}
