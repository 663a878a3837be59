using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.P277
{
    public class PackageCommandTests : IDisposable
    {
        private readonly CliHarness _cli = new();

        public void Dispose() => _cli.Dispose();

        [Fact]
        public async Task Pack_AutoVersion_WritesThePackageAndTheNextVersionToProjectJson()
        {
            var project = _cli.Project(version: "1.2.3");
            var output = Path.Combine(_cli.Dir, "out");

            Assert.Equal(0, await CliHarness.Run("package", "pack", project, "-o", output, "--autoVersion", "--disableBuiltInNugetFeeds"));

            var package = Path.Combine(output, "Proj.1.2.4.nupkg");
            Assert.True(File.Exists(package));
            Assert.Equal("1.2.4", JObject.Parse(File.ReadAllText(Path.Combine(project, "project.json")))["projectVersion"]!.ToString());
            using var archive = ZipFile.OpenRead(package);
            Assert.Contains(archive.Entries, e => e.FullName == "lib/net45/Main.xaml");
        }

        [Fact]
        public async Task Pack_ReadOnlyProjectJson_IsMadeReadOnlyAgainAfterPacking()
        {
            var project = _cli.Project();
            var projectJson = Path.Combine(project, "project.json");
            File.SetAttributes(projectJson, FileAttributes.ReadOnly);
            try
            {
                Assert.Equal(0, await CliHarness.Run("package", "pack", project, "-o", Path.Combine(_cli.Dir, "out"), "-v", "2.0.0", "--disableBuiltInNugetFeeds"));

                Assert.True(File.GetAttributes(projectJson).HasFlag(FileAttributes.ReadOnly));
                Assert.Equal("2.0.0", JObject.Parse(File.ReadAllText(projectJson))["projectVersion"]!.ToString());
            }
            finally
            {
                File.SetAttributes(projectJson, FileAttributes.Normal);
            }
        }

        [Fact]
        public async Task Pack_PathWithoutProject_Fails()
        {
            var empty = Directory.CreateDirectory(Path.Combine(_cli.Dir, "empty")).FullName;

            Assert.Equal(1, await CliHarness.Run("package", "pack", empty, "-o", Path.Combine(_cli.Dir, "out"), "--disableBuiltInNugetFeeds"));
        }

        [Fact]
        public async Task Analyze_ViolationFailsOnlyWithStopOnRuleViolation_AndIgnoredRulesAreDropped()
        {
            var project = _cli.Project(mainXaml: "<Activity>");
            var result = Path.Combine(_cli.Dir, "result.json");

            Assert.Equal(1, await CliHarness.Run("package", "analyze", project, "--stopOnRuleViolation", "--disableBuiltInNugetFeeds", "--resultPath", result));
            var messages = JArray.Parse(File.ReadAllText(result));
            Assert.Equal("ST-XML-001", messages.Single()["ErrorCode"]!.ToString());

            Assert.Equal(0, await CliHarness.Run("package", "analyze", project, "--disableBuiltInNugetFeeds", "--resultPath", result));
            Assert.Equal(0, await CliHarness.Run("package", "analyze", project, "--stopOnRuleViolation", "--ignoredRules", "ST-XML-001", "--disableBuiltInNugetFeeds", "--resultPath", result));
            Assert.Empty(JArray.Parse(File.ReadAllText(result)));
        }

        [Fact]
        public async Task Analyze_SeveralProjects_WritesEveryProjectsMessages()
        {
            _cli.Project("A", mainXaml: "<Activity>");
            _cli.Project("B", mainXaml: "<Activity>");
            var result = Path.Combine(_cli.Dir, "result.json");

            Assert.Equal(0, await CliHarness.Run("package", "analyze", _cli.Dir, "--disableBuiltInNugetFeeds", "--resultPath", result));
            Assert.Equal(2, JArray.Parse(File.ReadAllText(result)).Count);
        }

        [Fact]
        public async Task Analyze_MissingGovernanceFile_Fails()
        {
            var project = _cli.Project();

            Assert.Equal(1, await CliHarness.Run("package", "analyze", project, "--governanceFilePath", Path.Combine(_cli.Dir, "none.json"), "--disableBuiltInNugetFeeds"));
        }

        [Fact]
        public async Task Restore_TakesTheDependenciesFromTheNuGetConfigFolder_AndFailsForAMissingOne()
        {
            var feed = Directory.CreateDirectory(Path.Combine(_cli.Dir, "feed")).FullName;
            var library = _cli.Project("Lib", "3.1.0");
            Assert.Equal(0, await CliHarness.Run("package", "pack", library, "-o", feed, "--disableBuiltInNugetFeeds"));
            var config = Path.Combine(_cli.Dir, "NuGet.Config");
            File.WriteAllText(config, $@"<configuration><packageSources><add key=""local"" value=""{feed}"" /></packageSources></configuration>");
            var restoreFolder = Path.Combine(_cli.Dir, "restored");

            var project = _cli.Project(dependencies: @"{ ""Lib"": ""[3.1.0]"" }");
            Assert.Equal(0, await CliHarness.Run("package", "restore", project, "--restoreFolder", restoreFolder, "--nugetConfigFilePath", config, "--disableBuiltInNugetFeeds"));
            Assert.True(File.Exists(Path.Combine(restoreFolder, "lib", "3.1.0", "lib", "net45", "project.json")));

            var other = _cli.Project("Other", dependencies: @"{ ""Missing"": ""1.0.0"" }");
            Assert.Equal(1, await CliHarness.Run("package", "restore", other, "--restoreFolder", restoreFolder, "--nugetConfigFilePath", config, "--disableBuiltInNugetFeeds"));
        }
    }
}
