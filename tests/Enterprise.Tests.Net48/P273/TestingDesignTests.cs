using System;
using System.Collections.Generic;
using UiPath.Activities.Api.Base;
using UiPath.Shared.Activities.Services;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Settings;
using UiPath.Testing.Activities.Design;
using Xunit;

namespace Enterprise.Tests.P273
{
    /// <summary>
    /// The testing activities' designer side runs in the designer, over the workflow runtime, which doesn't
    /// run here (its mocking is followed through the code); the settings tab it publishes and the project
    /// language it reads are plain logic.
    /// </summary>
    public class TestingDesignTests
    {
        private sealed class DesignApi : IWorkflowDesignApi, IDesignSettingsService, IProjectPropertiesService
        {
            public readonly List<string> Calls = new List<string>();
            public readonly Dictionary<string, SettingDescriptionBase> Editors = new Dictionary<string, SettingDescriptionBase>();
            public Func<ExpressionLanguage> Language = () => ExpressionLanguage.CSharp;

            public IAnalyzerConfigurationService WorkflowAnalyzerConfigService => null;
            public UiPath.Studio.Activities.Api.Mocking.IMockActivityService MockActivityService => null;
            public IActivityFactoryService ActivityFactory => null;
            public IWindowOperationsService WindowOperations => null;
            public bool HasFeature(string feature) => false;
            public IProjectPropertiesService ProjectPropertiesService => this;
            public IAccessProvider AccessProvider => null;
            public IDesignSettingsService Settings => this;

            public ExpressionLanguage GetExpressionLanguage() => Language();

            public bool TryGetValue<T>(string key, out T value)
            {
                value = default;
                return false;
            }

            public void AddCategory(SettingsCategory category) => Calls.Add($"category {category.Key} {category.Header}");

            public void AddSection(SettingsCategory category, SettingsSection section) => Calls.Add($"section {section.Key} in {category.Key} {section.IsExpanded}");

            public void AddSetting(SettingsSection section, SettingDescriptionBase setting)
            {
                Calls.Add($"setting {setting.Key} in {section.Key}");
                Editors.Add(setting.Key, setting);
            }
        }

        [Fact]
        public void The_testing_tab_holds_the_screenshot_and_output_format_settings()
        {
            var api = new DesignApi();

            UiPath.Testing.Activities.Design.Settings.Publish(api);

            Assert.Equal(new[]
            {
                "section Generic in UiPath.Testing.Activities True",
                "section VerifyActivitiesOutputFormat in UiPath.Testing.Activities False",
                "setting UiPath.Testing.Activities.Generic.KeepScreenshots in Generic",
                "setting UiPath.Testing.Activities.Generic.ScreenshotsPath in Generic",
                "setting UiPath.Testing.Activities.VerifyActivitiesOutputFormat.VerifyExpressionOutputFormat in VerifyActivitiesOutputFormat",
                "setting UiPath.Testing.Activities.VerifyActivitiesOutputFormat.VerifyExpressionWithOperatorOutputFormat in VerifyActivitiesOutputFormat",
                "setting UiPath.Testing.Activities.VerifyActivitiesOutputFormat.VerifyControlAttributeOutputFormat in VerifyActivitiesOutputFormat",
                "category UiPath.Testing.Activities Testing",
            }, api.Calls);
            var keep = Assert.IsType<SingleValueEditorDescription<bool>>(api.Editors["UiPath.Testing.Activities.Generic.KeepScreenshots"]);
            Assert.False(keep.DefaultValue);
            Assert.Equal("Keep screenshots", keep.Label);
            Assert.Equal("", Assert.IsType<SingleValueEditorDescription<string>>(api.Editors["UiPath.Testing.Activities.Generic.ScreenshotsPath"]).DefaultValue);
        }

        [Fact]
        public void The_project_language_is_read_from_the_design_api_and_a_failure_keeps_it()
        {
            var api = new DesignApi();

            ProjectService.Initialize(api);
            var read = ArgumentFactoryHelper.ProjectLanguage;
            api.Language = () => throw new InvalidOperationException("no project");
            ProjectService.Initialize(api);
            ProjectService.Initialize("not a design api");

            Assert.Equal(Language.CSharp, read);
            Assert.Equal(Language.CSharp, ArgumentFactoryHelper.ProjectLanguage);
        }
    }
}
