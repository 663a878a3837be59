using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Api.Base;
using UiPath.MobileAutomation.Activities.Attributes;
using UiPath.MobileAutomation.Activities.Enums;
using UiPath.Shared.Contracts;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Settings;
using Xunit;

namespace Enterprise.Tests.P095
{
    /// <summary>
    /// The mobile activities' steps run in the workflow runtime, which doesn't run here; what the package
    /// publishes to the designer's project settings, and its resource-backed categories, are plain logic.
    /// </summary>
    public class ProjectSettingsTests
    {
        private sealed class DesignApi : IWorkflowDesignApi, IDesignSettingsService
        {
            public readonly List<string> Calls = new List<string>();
            public readonly List<SettingDescriptionBase> Editors = new List<SettingDescriptionBase>();

            public IAnalyzerConfigurationService WorkflowAnalyzerConfigService => null;
            public UiPath.Studio.Activities.Api.Mocking.IMockActivityService MockActivityService => null;
            public IActivityFactoryService ActivityFactory => null;
            public IWindowOperationsService WindowOperations => null;
            public bool HasFeature(string feature) => false;
            public IProjectPropertiesService ProjectPropertiesService => null;
            public IAccessProvider AccessProvider => null;
            public IDesignSettingsService Settings => this;

            public bool TryGetValue<T>(string key, out T value)
            {
                value = default;
                return false;
            }

            public void AddCategory(SettingsCategory category) => Calls.Add($"category {category.Key} {category.Header}");

            public void AddSection(SettingsCategory category, SettingsSection section) => Calls.Add($"section {section.Key} in {category.Key}");

            public void AddSetting(SettingsSection section, SettingDescriptionBase setting)
            {
                Calls.Add($"setting {setting.Key} in {section.Key}");
                Editors.Add(setting);
            }
        }

        [Fact]
        public void Sections_and_their_editors_are_published_before_the_category()
        {
            var api = new DesignApi();
            var section = new ProjectSettingsSection { Key = "Generic", Title = "General", IsExpanded = true };
            section.Add(new Setting<PlatformNameEnum>("Platform", "Platform", PlatformNameEnum.iOS));
            section.Add(new Setting<double>("Timeout", "Timeout", 30d));

            api.PublishProjectSettings("Mobile", "Mobile Automation", "settings", new[] { section });

            Assert.Equal(new[] { "section Generic in Mobile", "setting Platform in Generic", "setting Timeout in Generic", "category Mobile Mobile Automation" }, api.Calls);
            var selector = Assert.IsType<SingleValueSelectorDescription>(api.Editors[0]);
            Assert.Equal(new[] { "Android", "iOS" }, selector.Values);
            Assert.Equal("iOS", selector.DefaultValue);
            var editor = Assert.IsType<SingleValueEditorDescription<double>>(api.Editors[1]);
            Assert.Equal(("Timeout", "Timeout", 30d), (editor.Key, editor.Label, editor.DefaultValue));
        }

        [Fact]
        public void Categories_come_from_the_resources_and_a_path_is_joined_under_mobile_automation()
        {
            Assert.Equal("Common", new LocalizedCategoryAttribute("CategoryCommon").Category);
            Assert.Equal("Mobile Automation.Common.Timeout (seconds)", new LocalizedCategoryAttribute("CategoryCommon", "PropertyTimeout").Category);
            Assert.Equal("Unknown", new LocalizedCategoryAttribute("Unknown").Category);
        }
    }
}
