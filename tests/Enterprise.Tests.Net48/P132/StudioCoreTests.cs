using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.Shared;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.ContractsImplementations;
using UiPath.Studio.Core.CommonServices;
using UiPath.Studio.Core.Plugins;
using UiPath.Studio.Core.Project;
using UiPath.Studio.Core.Settings.Governance;
using UiPath.Studio.Governance.Services;
using UiPath.Studio.Orchestrator.RoboticsOps.Model;
using UiPath.Studio.Orchestrator.RoboticsOps.Processors;
using Xunit;

namespace Enterprise.Tests.P132
{
    public class StudioCoreTests
    {
        private sealed class Profile(string key, params string[] flags) : IProfile
        {
            public string ProfileKey => key;
            public bool IsAvailable => true;
            public bool GetFlag(string flagName) => flags.Contains(flagName);
            public bool GetFlag(string flagName, bool ignoreUserSettings) => GetFlag(flagName);
            public string DisplayName => ProfileKey;
            public bool IsUserSelectable => true;
            public System.Collections.Generic.IEnumerable<string> GetValues(string key) => System.Linq.Enumerable.Empty<string>();
        }

        // Where the repository keeps its map: the product's folder under the local application data.
        private static readonly string ProductFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UiPath");

        [Fact]
        public void CoreRulesAreReadFromThePolicyAndWrittenBack()
        {
            var governance = new RoboticsOpsGovernanceService(null);
            governance.RegisterRuleProcessor<GovernanceCoreConfig>(new CoreRulesProcessor());
            var processor = governance.GetRuleProcessor<GovernanceCoreConfig>();
            var response = new RoboticsOpsResponse
            {
                Data = JObject.Parse("{'core-allow-edit': true, 'experimental-features-dictionary': {'A': true, 'B': 'false'}}")
            };

            var config = processor.ProcessRules<GovernanceCoreConfig>(response);

            Assert.True(config.AllowEdit);
            Assert.Equal(new Dictionary<string, bool> { ["A"] = true, ["B"] = false }, config.ExperimentalFeaturesDictionary);
            var back = processor.ProcessCategoryConfig(config);
            Assert.True((bool)back["core-allow-edit"]);
            Assert.False((bool)back["experimental-features-dictionary"]["B"]);
        }

        [Fact]
        public void MalformedFeatureRuleKeepsTheEditRuleAndDefaults()
        {
            var processor = new CoreRulesProcessor();
            var noDictionary = processor.ProcessRules<GovernanceCoreConfig>(new RoboticsOpsResponse { Data = JObject.Parse("{'core-allow-edit': ''}") });
            Assert.False(noDictionary.AllowEdit);
            Assert.Null(noDictionary.ExperimentalFeaturesDictionary);

            var array = processor.ProcessRules<GovernanceCoreConfig>(new RoboticsOpsResponse
            {
                Data = JObject.Parse("{'core-allow-edit': true, 'experimental-features-dictionary': [true]}")
            });
            Assert.True(array.AllowEdit);
            Assert.Empty(array.ExperimentalFeaturesDictionary);
        }

        [Theory]
        [InlineData("Console", TargetFramework.NET, false)]
        [InlineData("Console", TargetFramework.NETCore, true)]
        [InlineData("Development", TargetFramework.NETCore, false)]
        [InlineData("Development", TargetFramework.NET, true)]
        [InlineData("Console", null, true)]
        public void PluginsLoadPerProfileAndFramework(string profileKey, TargetFramework? framework, bool loads)
        {
            Assert.Equal(loads, new PluginFilter(new Profile(profileKey)).ShouldLoadTargetFramework(framework));
        }

        [Fact]
        public void ProjectRepositoryKeepsProjectFoldersById()
        {
            var fs = new MockFileSystem();
            var folder = Path.Combine(Path.GetTempPath(), "p132", "Proj");
            fs.AddDirectory(folder);
            var repository = new ProjectRepository(fs);
            fs.AddDirectory(ProductFolder);

            Assert.True(repository.SetProjectPath("id1", Path.Combine(folder, "project.json")));
            Assert.True(repository.SetSolutionPath("s1", folder));

            var reread = new ProjectRepository(fs);
            Assert.Equal(folder, reread.GetProjectPath("id1"));
            Assert.Equal(Path.Combine(folder, "project.json"), reread.GetProjectJsonPath("id1"));
            Assert.Equal(folder, reread.GetSolutionPath("s1"));
            Assert.Null(reread.GetProjectPath("missing"));

            Assert.False(reread.SetProjectPath("id2", ""));
            Assert.True(reread.RemoveProjectPath(folder));
            Assert.Null(new ProjectRepository(fs).GetProjectPath("id1"));
        }

        [Fact]
        public void ProjectRepositoryIgnoresAFolderThatIsGone()
        {
            var fs = new MockFileSystem();
            fs.AddDirectory(ProductFolder);
            var repository = new ProjectRepository(fs);
            repository.SetProjectPath("id", Path.Combine(Path.GetTempPath(), "p132-gone"));
            Assert.Null(repository.GetProjectPath("id"));
            Assert.Null(repository.GetProjectJsonPath("id"));
        }

        [Fact]
        public void ProjectRepositoryLeavesAMapItCannotReadAsItIs()
        {
            var fs = new MockFileSystem();
            var map = Path.Combine(ProductFolder, "LocalRepository.json");
            fs.AddFile(map, new MockFileData("{ \"ProjectPathsMap\": { \"id1\""));
            var repository = new ProjectRepository(fs);

            Assert.False(repository.SetSolutionPath("s1", Path.GetTempPath()));
            Assert.Equal("{ \"ProjectPathsMap\": { \"id1\"", fs.File.ReadAllText(map));
        }

        [Fact]
        public async Task DiskOperationsGiveReadAccessToReadOnlyFilesAndRenameFoldersByCase()
        {
            var fs = new MockFileSystem();
            var root = Path.Combine(Path.GetTempPath(), "p132disk");
            var file = Path.Combine(root, "a.xaml");
            fs.AddFile(file, new MockFileData("x") { Attributes = FileAttributes.ReadOnly });
            var operations = new DefaultFileSystemOperationsImpl(fs);
            var info = (FileSystemInfoBase)fs.FileInfo.New(file);

            var access = await operations.BeginAccessAsync(new BeginAccessArgs(info, AccessMode.Write));
            Assert.Equal(AccessMode.Read, access.AccessMode);
            var editing = operations.IsEditingAllowed(info).Single();
            Assert.False(editing.IsEditingAllowed);
            Assert.Contains("a.xaml", editing.Reason);

            fs.AddDirectory(Path.Combine(root, "abc"));
            operations.Move((FileSystemInfoBase)fs.DirectoryInfo.New(Path.Combine(root, "abc")), (FileSystemInfoBase)fs.DirectoryInfo.New(Path.Combine(root, "ABC")));
            Assert.Contains("ABC", fs.Directory.GetDirectories(root).Select(Path.GetFileName));
        }

        [Fact]
        public async Task UnreachableLocalFeedsAreFilteredOut()
        {
            var existing = Path.GetTempPath();
            var missing = Path.Combine(Path.GetTempPath(), "p132-no-feed-" + Guid.NewGuid());
            var sources = new[]
            {
                new NuGet.Configuration.PackageSource(existing, "here"),
                new NuGet.Configuration.PackageSource(missing, "gone"),
                new NuGet.Configuration.PackageSource(missing + "2", "off", isEnabled: false),
            };

            var disabled = (await NugetSourceFilterService.FilterOnlyAvailableSources(sources)).ToList();

            Assert.Equal(new[] { missing }, disabled);
            // Without the profile flag nothing is checked and every source passes.
            Assert.Equal(3, new NugetSourceFilterService(new Profile("Development")).FilterAvailableSources(sources).Count());
        }
    }
}
