extern alias P013;
extern alias P053;

using System;
using System.Collections.Generic;
using System.Linq;
using P013::UiPath.Excel.Activities.Design.ApiRegistration;
using P013::UiPath.Excel.Activities.Design.Services.Helpers;
using P013::UiPath.Shared.Contracts;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Settings;
using Xunit;
using ExcelAutoCompleteOptions = P013::UiPath.Excel.ExcelAutoCompleteOptions;
using ExcelStartMethod = P053::UiPath.Excel.ExcelStartMethod;

namespace Enterprise.Tests.P013
{
    /// <summary>
    /// The designers' registrations with the studio (which isn't here): each is handed a design API made by
    /// the test, as the studio hands its own.
    /// </summary>
    public class DesignerServicesTests
    {
        private sealed class DesignApi : IWorkflowDesignApi, IProjectPropertiesService, IProjectTargetFrameworkService, IDesignSettingsService
        {
            private readonly string[] _features;

            public DesignApi(string targetFramework = "Windows", params string[] features)
            {
                TargetFramework = targetFramework;
                _features = features;
            }

            public string TargetFramework { get; }
            public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
            public List<(string Section, SettingDescriptionBase Setting)> Added { get; } = new List<(string, SettingDescriptionBase)>();
            public List<string> Sections { get; } = new List<string>();

            public IAnalyzerConfigurationService WorkflowAnalyzerConfigService => null;
            public UiPath.Activities.Api.Base.IAccessProvider AccessProvider => null;
            public IDesignSettingsService Settings => this;
            public UiPath.Studio.Activities.Api.Mocking.IMockActivityService MockActivityService => null;
            public IProjectPropertiesService ProjectPropertiesService => this;
            public IActivityFactoryService ActivityFactory => null;
            public IWindowOperationsService WindowOperations => null;
            public bool HasFeature(string feature) => _features.Contains(feature);

            public ExpressionLanguage GetExpressionLanguage() => ExpressionLanguage.VisualBasic;
            public string GetTargetFramework() => TargetFramework;

            public bool TryGetValue<T>(string key, out T value)
            {
                var found = Values.TryGetValue(key, out var stored);
                value = found ? (T)stored : default;
                return found;
            }

            public void AddCategory(SettingsCategory category) { }
            public void AddSection(SettingsCategory category, SettingsSection section) => Sections.Add(section.Key);
            public void AddSetting(SettingsSection section, SettingDescriptionBase setting) => Added.Add((section.Key, setting));
        }

        [Fact]
        public void The_design_time_settings_give_the_Excel_start_options_and_the_preview_kind_that_the_project_chose()
        {
            var api = new DesignApi();
            api.Values["UiPath.Excel.Activities.StartExcel.LaunchExcelMethod"] = ExcelStartMethod.Application;
            api.Values["UiPath.Excel.Activities.StartExcel.LaunchExcelTimeout"] = 45;
            api.Values["UiPath.Excel.Activities.ExcelAutoComplete.ExcelAutoCompleteType"] = ExcelAutoCompleteOptions.UseExcelInstance;

            var settings = new DesignTimeGetProjectSettingsApiRegistration();
            settings.Initialize(api);

            var start = settings.GetExcelStartOptionsAtDesignTime();
            Assert.Equal((ExcelStartMethod.Application, 45), (start.StartMethod, start.SecondsToWait));
            Assert.Equal(ExcelAutoCompleteOptions.UseExcelInstance, settings.GetPreviewTypeOption());

            // A setting the project never set reads as the type's default.
            api.Values.Clear();
            Assert.Equal((ExcelStartMethod.Automation, 0), (settings.GetExcelStartOptionsAtDesignTime().StartMethod, settings.GetExcelStartOptionsAtDesignTime().SecondsToWait));
            Assert.Equal(ExcelAutoCompleteOptions.Default, settings.GetPreviewTypeOption());
        }

        [Fact]
        public void Only_a_portable_project_gets_the_portable_toolbox()
        {
            var portable = new DesignersForPortableApiRegistration();
            portable.Initialize(new DesignApi("Portable"));
            Assert.True(portable.ShowDesignersForPortable);

            var windows = new DesignersForPortableApiRegistration();
            windows.Initialize(new DesignApi("Windows"));
            Assert.False(windows.ShowDesignersForPortable);
        }

        [Fact]
        public void Without_the_office_tools_beside_the_studio_there_is_no_add_in_install()
        {
            var installer = new ExcelAddInInstallerApiRegistration();
            installer.Initialize(new DesignApi());

            Assert.Null(installer.GetInstallDelegate());
        }

        [Fact]
        public void The_modern_activities_choice_is_offered_only_where_the_studio_has_no_toolbox_filter()
        {
            var withoutFilter = new DesignApi();
            ModernBehaviorSettings.AddModernBehaviorSettingIfNeeded(new SettingsFactory(), withoutFilter, new SettingsCategory(), withoutFilter);
            Assert.Equal(new[] { "ModernBehavior" }, withoutFilter.Sections);
            var (section, setting) = Assert.Single(withoutFilter.Added);
            Assert.Equal(("ModernBehavior", "UiPath.Excel.Activities.ShowModernActivities"), (section, setting.Key));

            var withFilter = new DesignApi("Windows", "ActivitiesToolboxItemFilterV1");
            ModernBehaviorSettings.AddModernBehaviorSettingIfNeeded(new SettingsFactory(), withFilter, new SettingsCategory(), withFilter);
            Assert.Empty(withFilter.Sections);
            Assert.Empty(withFilter.Added);
        }

        [Fact]
        public void The_sheet_name_options_are_given_for_the_target_type_only_and_none_for_another()
        {
            var computed = new List<Type>();
            var matcher = new TypeMatcher<string>()
                .When<string>(() => { computed.Add(typeof(string)); return new[] { "Sheet1" }; })
                .When<int>(() => { computed.Add(typeof(int)); return new[] { "1" }; });

            Assert.Equal(new[] { "1" }, matcher.Select(typeof(int)));
            Assert.Empty(matcher.Select(typeof(DateTime)));
            Assert.Equal(new[] { typeof(int) }, computed);
        }

        [Fact]
        public void The_context_tells_a_loop_and_whether_the_range_has_headers()
        {
            var context = new Dictionary<string, object>
            {
                ["IsLoop"] = true,
                ["SecondaryLinkedPropertyValue"] = true
            };
            Assert.True(context.IsLoop());
            Assert.True(context.HasHeaders());

            var plain = new Dictionary<string, object>();
            Assert.False(plain.IsLoop());
            Assert.False(plain.HasHeaders());
        }
    }
}
