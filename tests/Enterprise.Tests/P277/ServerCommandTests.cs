using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.P277
{
    /// <summary>
    /// The commands that talk to the server, run against a local server that answers their routes.
    /// </summary>
    public class ServerCommandTests : IDisposable
    {
        private readonly CliHarness _cli = new();
        private readonly FakeServer _server = new();

        public ServerCommandTests()
        {
            _server.On("GET", "odata/Folders", _ => (200, @"{""value"":[{""Id"":7,""FullyQualifiedName"":""Shared"",""ProvisionType"":""Automatic""}]}"));
        }

        public void Dispose()
        {
            _server.Dispose();
            _cli.Dispose();
        }

        [Fact]
        public async Task PackageDeploy_UploadsThePackageAndCreatesItsProcessInTheModernFolder()
        {
            var packages = Path.Combine(_cli.Dir, "packages");
            Assert.Equal(0, await CliHarness.Run("package", "pack", _cli.Project(version: "1.0.4"), "-o", packages, "--disableBuiltInNugetFeeds"));
            _server
                .On("GET", "api/PackageFeeds/GetFolderFeed", _ => (200, "null"))
                .On("POST", "odata/Processes/UploadPackage", _ => (200, @"{""value"":[{""Key"":""Proj:1.0.4"",""Status"":""Success""}]}"))
                .On("GET", "odata/Processes/GetProcessVersions", _ => (200, @"{""value"":[{""Key"":""Proj:1.0.4"",""Version"":""1.0.4""}]}"))
                .On("GET", "odata/Processes/GetPackageEntryPoints", _ => (200, @"{""value"":[]}"))
                .On("GET", "odata/Releases", _ => (200, @"{""value"":[]}"))
                .On("POST", "odata/Releases", _ => (201, @"{""Id"":11,""Key"":""k-11"",""Name"":""Proj""}"));

            Assert.Equal(0, await CliHarness.Run("package", "deploy", packages, _server.Url, "Default", "-u", "admin", "-p", "pw", "-o", "Shared"));

            var release = JObject.Parse(_server.Bodies("POST", "odata/Releases").Single());
            Assert.Equal("Proj", release["ProcessKey"]!.ToString());
            Assert.Equal("1.0.4", release["ProcessVersion"]!.ToString());
            Assert.Null(release["ResourceOverwrites"]);
            Assert.Single(_server.Bodies("POST", "odata/Processes/UploadPackage"));
        }

        [Fact]
        public async Task PackageDeploy_ProcessWithoutFolder_IsUploadedButFails()
        {
            var packages = Path.Combine(_cli.Dir, "packages");
            Assert.Equal(0, await CliHarness.Run("package", "pack", _cli.Project(), "-o", packages, "--disableBuiltInNugetFeeds"));
            _server.On("POST", "odata/Processes/UploadPackage", _ => (200, @"{""value"":[{""Key"":""Proj:1.0.0"",""Status"":""Success""}]}"));

            Assert.Equal(1, await CliHarness.Run("package", "deploy", packages, _server.Url, "Default", "-u", "admin", "-p", "pw"));
            Assert.Single(_server.Bodies("POST", "odata/Processes/UploadPackage"));
        }

        [Fact]
        public async Task ServerError_FailsTheCommandBeforeTheUpload()
        {
            var packages = Path.Combine(_cli.Dir, "packages");
            Assert.Equal(0, await CliHarness.Run("package", "pack", _cli.Project(), "-o", packages, "--disableBuiltInNugetFeeds"));
            _server.On("GET", "api/PackageFeeds/GetFolderFeed", _ => (403, @"{""message"":""forbidden""}"));

            Assert.Equal(1, await CliHarness.Run("package", "deploy", packages, _server.Url, "Default", "-u", "admin", "-p", "pw", "-o", "Shared"));
            Assert.Single(_server.Bodies("GET", "api/PackageFeeds/GetFolderFeed"));
            Assert.Empty(_server.Bodies("POST", "odata/Processes/UploadPackage"));
        }

        [Fact]
        public async Task JobRun_StartsTheProcessJobsWithTheSignedInToken()
        {
            _server
                .On("GET", "odata/Releases", _ => (200, @"{""value"":[{""Id"":2,""Key"":""rel-key"",""Name"":""Invoice""}]}"))
                .On("POST", "odata/Jobs/StartJobs", _ => (200, @"{""value"":[{""Id"":51,""State"":""Pending""},{""Id"":52,""State"":""Pending""}]}"));

            Assert.Equal(0, await CliHarness.Run("job", "run", "Invoice", _server.Url, "Default", "-u", "admin", "-p", "pw", "-o", "Shared", "-j", "2", "-P", "High", "-w", "false"));

            var start = JObject.Parse(_server.Bodies("POST", "odata/Jobs/StartJobs").Single())["StartInfo"]!;
            Assert.Equal("rel-key", start["ReleaseKey"]!.ToString());
            Assert.Equal("ModernJobsCount", start["Strategy"]!.ToString());
            Assert.Equal(2, (int)start["JobsCount"]!);
            Assert.Equal("High", start["JobPriority"]!.ToString());
            Assert.Contains(_server.Requests, r => r.PathAndQuery.Contains("Name eq 'Invoice'"));
        }

        [Fact]
        public async Task AssetDeploy_UpdatesAnExistingAssetAndCreatesANewOne()
        {
            var csv = Path.Combine(_cli.Dir, "assets.csv");
            File.WriteAllText(csv, "name,type,value,description\nExisting,text,fresh,d1\nCounter,integer,42,d2\n");
            _server
                .On("GET", "odata/Assets/GetFiltered", path => path.Contains("'Existing'")
                    ? (200, @"{""value"":[{""Id"":3,""Name"":""Existing"",""ValueType"":""Text"",""StringValue"":""old""}]}")
                    : (200, @"{""value"":[]}"))
                .On("PUT", "odata/Assets(3)", _ => (200, "{}"))
                .On("POST", "odata/Assets", _ => (201, @"{""Id"":4,""Name"":""Counter""}"));

            Assert.Equal(0, await CliHarness.Run("asset", "deploy", csv, _server.Url, "Default", "-u", "admin", "-p", "pw", "-o", "Shared"));

            Assert.Equal("fresh", JObject.Parse(_server.Bodies("PUT", "odata/Assets(3)").Single())["StringValue"]!.ToString());
            var created = JObject.Parse(_server.Bodies("POST", "odata/Assets").Single());
            Assert.Equal(42, (int)created["IntValue"]!);
            Assert.Equal("Integer", created["ValueType"]!.ToString());
        }

        [Fact]
        public async Task AssetDelete_DeletesTheFoundAssetAndFailsForAMissingOne()
        {
            var csv = Path.Combine(_cli.Dir, "assets.csv");
            File.WriteAllText(csv, "name\nExisting\nGone\n");
            _server
                .On("GET", "odata/Assets/GetFiltered", path => path.Contains("'Existing'")
                    ? (200, @"{""value"":[{""Id"":3,""Name"":""Existing""}]}")
                    : (200, @"{""value"":[]}"))
                .On("DELETE", "odata/Assets(3)", _ => (204, ""));

            Assert.Equal(1, await CliHarness.Run("asset", "delete", csv, _server.Url, "Default", "-u", "admin", "-p", "pw", "-o", "Shared"));

            Assert.Single(_server.Requests, r => r.Method == "DELETE");
        }

        /// <summary>
        /// Runs the test set "Smoke", whose one test case fails, with the given report type and
        /// destination.
        /// </summary>
        private async Task<int> RunFailingSmokeTestSet(string reportType, string reportDestination)
        {
            const string testCase = @"{""Id"":200,""TestCaseId"":100,""Status"":""Failed"",""EntryPointPath"":""Tests/Login.xaml"",""StartTime"":""2024-01-01T10:00:00Z"",""EndTime"":""2024-01-01T10:00:02Z"",""TestCaseAssertions"":[{""Message"":""Expected FALSE, got TRUE"",""Succeeded"":false}]}";
            _server
                .On("GET", "odata/TestSets", _ => (200, @"{""value"":[{""Id"":9,""Name"":""Smoke"",""Packages"":[{""PackageIdentifier"":""Proj"",""VersionMask"":""1.*""}]}]}"))
                .On("GET", "odata/TestSets(9)", _ => (200, @"{""Id"":9,""Name"":""Smoke"",""TestCases"":[{""Id"":100,""Definition"":{""Name"":""Login""}}]}"))
                .On("POST", "api/TestAutomation/StartTestSetExecution", _ => (200, "55"))
                .On("GET", "odata/TestSetExecutions(55)", _ => (200, @"{""Id"":55,""Name"":""Smoke"",""Status"":""Failed"",""StartTime"":""2024-01-01T10:00:00Z"",""EndTime"":""2024-01-01T10:00:03Z"",""TestCaseExecutions"":[" + testCase + "]}"));
            var tempFiles = Directory.GetFiles(Path.GetTempPath(), "????????.???").ToHashSet();

            // The command keeps its raw results in a file of the temporary folder and leaves it there.
            try
            {
                return await CliHarness.Run("test", "run", _server.Url, "Default", "-u", "admin", "-p", "pw", "-o", "Shared", "-s", "Smoke", "--out", reportType, "-r", reportDestination);
            }
            finally
            {
                foreach (var file in Directory.GetFiles(Path.GetTempPath(), "????????.???").Where(f => !tempFiles.Contains(f) && HoldsTheResults(f)))
                {
                    File.Delete(file);
                }
            }

            // Tests running meanwhile (each command's telemetry among them) make and delete such
            // files too: one may be gone by the time it is read.
            static bool HoldsTheResults(string file)
            {
                try
                {
                    return File.ReadAllText(file).Contains("Tests/Login.xaml");
                }
                catch (IOException)
                {
                    return false;
                }
            }
        }

        [Fact]
        public async Task TestRun_RunsTheNamedTestSetAndWritesAJUnitReport()
        {
            var report = Path.Combine(_cli.Dir, "report.xml");

            Assert.Equal(1, await RunFailingSmokeTestSet("junit", report));

            Assert.Contains(_server.Requests, r => r.PathAndQuery.StartsWith("api/TestAutomation/StartTestSetExecution") && r.PathAndQuery.Contains("testSetId=9"));
            var xml = System.Xml.Linq.XDocument.Load(report);
            Assert.Contains(xml.Descendants("testcase"), t => t.Descendants("failure").Any());
            Assert.Contains("Expected FALSE, got TRUE", xml.Descendants("testcase").Single().Element("system-out")!.Value);
        }

        [Theory]
        [InlineData("Completed", 0)]
        [InlineData("Failed", 1)]
        public async Task Parallel_report_counts_as_errors_only_failed_cases_whose_assertions_passed(string status, int errors)
        {
            var execution = new UiPath.Orchestrator.Web.ClientV3.TestSetExecutionDto
            {
                Status = UiPath.Orchestrator.Web.ClientV3.TestSetExecutionStatus.Completed,
                TestCaseExecutions = new() { new() { Status = Enum.Parse<UiPath.Orchestrator.Web.ClientV3.TestCaseExecutionStatus>(status), TestCaseAssertions = new() { new() { Succeeded = true } } } },
            };
            var utils = typeof(UiPath.CommandLine.Core.Utils.JUnitTestReportConverter).Assembly.GetType("UiPath.CommandLine.Core.Utils.TestUtils")!;
            var descriptor = Activator.CreateInstance(utils.GetNestedType("TestSetDescriptor")!, 9L, "Smoke", "Shared", Array.CreateInstance(utils.GetNestedType("TestPackageDescriptor")!, 0))!;

            var run = await (Task<UiPath.CommandLine.Core.Models.Reporting.UiPathTestReport.TestSetRun>)utils.GetMethod("GetTestSetRun")!.Invoke(null, new object[] { execution, descriptor, new System.Collections.Generic.List<Task<UiPath.CommandLine.Core.Models.Reporting.UiPathTestReport.TestCaseRun>>(), 0d })!;

            Assert.Equal(errors, run.ErrorsCount);
        }

        [Fact]
        public async Task TestRun_ReportDestinationIsAFolder_WritesTheDefaultReportInIt()
        {
            var reports = Directory.CreateDirectory(Path.Combine(_cli.Dir, "reports")).FullName;

            Assert.Equal(1, await RunFailingSmokeTestSet("uipath", reports + Path.DirectorySeparatorChar));

            Assert.Single(Directory.GetFiles(reports, "*.json"));
        }

        [Fact]
        public void ExpandOrchestratorUrl_RefreshTokenWithoutAuthorizationUrl_KeepsTheUrl()
        {
            var options = new UiPath.CommandLine.Core.Arguments.ProjectSpecificOptions { OrchestratorUrl = "https://orch.example", RefreshToken = "rt", AccountName = "acc", OrchestratorTenant = "Default" };

            Assert.Equal("https://orch.example/", UiPath.CommandLine.Core.IdentityHandlers.Utils.UiPathUrlExtensions.ExpandOrchestratorUrl(options));
        }

        [Fact]
        public void AssetsParser_TypeCellWithSpaces_IsAccepted()
        {
            var csv = Path.Combine(_cli.Dir, "assets.csv");
            File.WriteAllText(csv, "name,type,value\nCounter, integer ,42\n");

            var parsed = new UiPath.CommandLine.Core.Parsers.AssetsParser().GetAssetsFromFile(csv, out var assets, out var errors);

            Assert.True(parsed, string.Join("; ", errors));
            Assert.Single(assets);
        }
    }
}
