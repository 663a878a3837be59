using System.IO;
using System.IO.Abstractions.TestingHelpers;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Plugin.Workflow.Shared.Mocks;
using UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;
using UiPath.Studio.Plugin.Workflow.Utilities;
using Xunit;

namespace Enterprise.Tests.P037
{
    /// <summary>
    /// The plug-in's shared services: which mocks replace a project's workflows, the activity names that
    /// search and the toolbox go by, and the folder a project template is copied from.
    /// </summary>
    public class A2_SharedServicesTests
    {
        private static readonly string Project = Path.Combine(Path.GetTempPath(), "a2p037", "Invoices");
        private static readonly string Config = Path.Combine(Project, "Mocks", "mock_config.json");
        private static readonly string MainMock = Path.Combine("Mocks", "MainMock.xaml");

        private static string MockConfig(params (string Mock, string Source)[] mocks)
        {
            var entries = new System.Collections.Generic.List<string>();
            foreach (var (mock, source) in mocks)
            {
                entries.Add("{\"MockFilePath\":" + Quote(mock) + ",\"SourceWorkflowPath\":" + Quote(source) + "}");
            }

            return "{\"MockedWorkflows\":[" + string.Join(",", entries) + "]}";
        }

        private static string Quote(string text) => "\"" + text.Replace("\\", "\\\\") + "\"";

        [Fact]
        public void A_projects_mock_configuration_tells_which_mocks_replace_which_workflow()
        {
            var files = new MockFileSystem();
            files.AddFile(Config, new MockFileData(MockConfig((MainMock, "Main.xaml"), (Path.Combine("Mocks", "MainMock2.xaml"), "Main.xaml"),
                (Path.Combine("Mocks", "PayMock.xaml"), "Pay.xaml"))));
            var reader = new MockingSettingsReader(files);

            Assert.Equal(3, System.Linq.Enumerable.Count(reader.GetMocksFilePaths(Project)));
            Assert.Equal(new[] { MainMock, Path.Combine("Mocks", "MainMock2.xaml") }, reader.GetMocksForWorkflow(Path.Combine(Project, "Main.xaml")));
            Assert.True(reader.HasMocks(Path.Combine(Project, "Pay.xaml")));
            Assert.False(reader.HasMocks(Path.Combine(Project, "Other.xaml")));
            Assert.True(reader.IsMock(Path.Combine(Project, MainMock)));
            Assert.False(reader.IsMock(Path.Combine(Project, "Main.xaml")));
            Assert.Equal("Main.xaml", reader.GetMockInfoForMock(Path.Combine(Project, MainMock)).SourceWorkflowPath);
            Assert.True(reader.IsMockConfigFile(Config));
        }

        [Fact]
        public void Without_a_readable_mock_configuration_a_project_has_no_mocks_and_a_broken_reload_keeps_the_last_one_read()
        {
            var files = new MockFileSystem();
            var reader = new MockingSettingsReader(files);

            Assert.Empty(reader.GetMocksFilePaths(Project));
            files.AddFile(Config, new MockFileData("{ \"MockedWorkflows\": [ "));
            Assert.Empty(reader.GetMocksFilePaths(Project));

            files.File.WriteAllText(Config, MockConfig((MainMock, "Main.xaml")));
            reader.ReloadMocksInformation();
            Assert.True(reader.IsMock(Path.Combine(Project, MainMock)));

            files.File.WriteAllText(Config, "not json");
            reader.ReloadMocksInformation();
            Assert.True(reader.IsMock(Path.Combine(Project, MainMock)));

            reader.Unload();
            Assert.False(reader.IsMock(Path.Combine(Project, MainMock)));
        }

        [Fact]
        public void Search_names_drop_the_factory_ending_of_uipath_and_system_activities_and_only_the_arity_of_the_others()
        {
            Assert.Equal("ForEach", typeof(UiPath.Tests.P037Fixtures.ForEachWithBodyFactory<int>).GetSearchClassNameFromActivityType());
            Assert.Equal("ForEachWithBodyFactory", typeof(ForEachWithBodyFactory<int>).GetSearchClassNameFromActivityType());

            Assert.True("System.Activities.Statements.If, System.Activities".IsUiPathOrSystemActivity());
            Assert.True("UiPath.Core.Activities.Click, UiPath.System.Activities".IsUiPathActivity());
            Assert.False("Contoso.Activities.Click, Contoso".IsUiPathOrSystemActivity());
            Assert.False(((string)null).IsUiPathOrSystemActivity());
            Assert.Equal("UiPath.Core.Click", "UiPath.Core.Design.Click".StripDesign());
            Assert.Equal("Sequence", "System.Activities.Statements.Sequence, System.Activities".StripAssemblyInfo().StripNamespace());
            Assert.Equal("Data", "DataFactoryReader".StripWithBodyFactory());
        }

        [Fact]
        public void An_activity_made_from_a_workflow_shows_the_tooltip_and_help_link_its_description_holds()
        {
            var info = WorkflowInformationHelper.DeserializeTypeInformation("{\"Tooltip\":\"Pays an invoice\",\"HelpLink\":\"https://docs.example/pay\"}");

            Assert.Equal(("Pays an invoice", "https://docs.example/pay"), (info.Tooltip, info.HelpLink));
            Assert.Null(WorkflowInformationHelper.DeserializeTypeInformation("Pays an invoice"));
            Assert.Null(WorkflowInformationHelper.DeserializeTypeInformation("{\"Other\":1}"));
            Assert.Null(WorkflowInformationHelper.DeserializeTypeInformation("{ broken"));
        }

        [Fact]
        public void A_template_is_copied_from_its_own_folder_or_from_its_folder_under_the_templates_folder()
        {
            var files = new MockFileSystem();
            var constants = new PathConstants { ProjectTemplatesFolder = Path.Combine(Path.GetTempPath(), "a2p037", "Templates") };
            var rooted = Path.Combine(Path.GetTempPath(), "a2p037", "Custom", "Invoices");

            Assert.Equal(Path.Combine(constants.ProjectTemplatesFolder, "Blank"),
                new ProjectTemplate { SourceFolderName = "Blank" }.GetSourceFolderPath(files, constants));
            Assert.Equal(rooted, new ProjectTemplate { SourceFolderName = rooted }.GetSourceFolderPath(files, constants));
            Assert.Null(new ProjectTemplate().GetSourceFolderPath(files, constants));
        }

        [Fact]
        public void A_cloned_template_keeps_its_own_lists_and_refers_to_the_template_it_copies()
        {
            var template = new ProjectTemplate
            {
                UniqueId = "Blank",
                IsUserSelectable = false,
                EntryPoints = new System.Collections.Generic.List<UiPath.Project.ProjectData.EntryPoint>(),
            };

            var clone = (ProjectTemplate)template.Clone();
            clone.EntryPoints.Add(new UiPath.Project.ProjectData.EntryPoint { FilePath = "Main.xaml" });

            Assert.Empty(template.EntryPoints);
            Assert.Equal("Blank", clone.ToReference().TemplateId);
            Assert.False(clone.ToReference().IsUserSelectable);
        }

        [Fact]
        public void A_cloned_template_copies_its_project_with_the_templates_own_copy_strategy()
        {
            var strategy = new UiPath.Studio.Plugin.Workflow.Shared.Project.Templates.Strategies.ProjectTemplateCopyStrategy();

            var clone = (ProjectTemplate)new ProjectTemplate { CopyStrategy = strategy }.Clone();

            Assert.Same(strategy, clone.CopyStrategy);
        }

        private sealed class ForEachWithBodyFactory<T>
        {
        }

        private sealed class PathConstants : IPathConstants
        {
            public string LocalPackagesFolder { get; set; }
            public string DefaultProjectFolder { get; set; }
            public string EntitlementsStorageFolder { get; set; }
            public string ProjectTemplatesFolder { get; set; }
            public string ProductFolder { get; set; }
            public string SettingsFilePath { get; set; }
            public string UsageHistoryFilePath { get; set; }
            public string PluginsFolder { get; set; }
            public string SetupExtensionsExecutable { get; set; }
            public string NativeLibrariesFolder { get; set; }
            public string AssistantFolder { get; set; }
            public string AssistantExecutableName { get; set; }
            public string CustomProjectTemplatesFolder { get; set; }
            public string FavoriteActivitiesXml { get; set; }
            public string RecentActivitiesXml { get; set; }
        }
    }
}

namespace UiPath.Tests.P037Fixtures
{
    /// <summary>An activity factory type, as the toolbox lists them.</summary>
    public sealed class ForEachWithBodyFactory<T>
    {
    }
}
