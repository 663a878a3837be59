using System;
using System.Globalization;
using System.IO;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommandLine;
using Moq;
using Shouldly;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Orchestrator.Tests.RoboticsOps;
using UiPath.Studio.Tests.Common;
using Xunit;
using Xunit.Sdk;

namespace Enterprise.Tests.P288
{
    public class Settings : ICopyFrom<Settings>
    {
        public string Feed { get; set; }
        public int Retries { get; set; }

        public void CopyFrom(Settings other)
        {
            Feed = other.Feed;
            Retries = other.Retries;
        }
    }

    public class SettingsCopyTests : CopyFromTestBase<Settings, Settings>
    {
    }

    public class HelpersTests
    {
        [Verb("pack")]
        public sealed class PackOptions
        {
            [Option('o', "output")]
            public string Output { get; set; }
        }

        [Fact]
        public void A_command_line_is_split_as_windows_splits_it_and_the_handler_is_registered()
        {
            Assert.Equal(new[] { "pack", "C:\\My Projects\\a", "-o", "x\"y" }, CommandLineArgsFactory.Create("pack \"C:\\My Projects\\a\" -o x\"y"));

            var service = new Mock<ICommandLineService>();
            var handler = Mock.Of<ICommandLineHandler>();
            var locator = Mock.Of<IServiceLocator>(l => l.ResolveType<ICommandLineHandler>() == handler && l.ResolveType<ICommandLineService>() == service.Object);

            var (_, resolved, args) = CommandLineArgsFactory.CreateHandler<ICommandLineHandler, PackOptions>("git", new PackOptions { Output = "out dir" }, locator);

            Assert.Same(handler, resolved);
            Assert.Equal(new[] { "git", "pack", "--output", "out dir" }, args);
            service.Verify(s => s.Register(handler), Times.Once);
        }

        [Fact]
        public void The_binding_redirects_of_a_config_file_are_read_with_empty_values_for_missing_attributes()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".config");
            File.WriteAllText(path, @"<configuration><runtime><assemblyBinding xmlns=""urn:schemas-microsoft-com:asm.v1"">
  <dependentAssembly><assemblyIdentity name=""Newtonsoft.Json"" publicKeyToken=""30ad4fe6b2a6aeed"" culture=""neutral"" /><bindingRedirect oldVersion=""0.0.0.0-13.0.0.0"" newVersion=""13.0.0.0"" /></dependentAssembly>
  <dependentAssembly><assemblyIdentity name=""Plain"" /></dependentAssembly>
</assemblyBinding></runtime></configuration>");
            try
            {
                var entries = ConfigurationBindingRedirectParsing.Parse(path).ToList();

                Assert.Equal(2, entries.Count);
                Assert.Equal("13.0.0.0", entries[0].NewVersion);
                Assert.Equal("30ad4fe6b2a6aeed", entries[0].PublicKeyToken);
                Assert.Equal("", entries[1].OldVersion);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Flaky_and_nightly_facts_are_skipped_unless_their_variable_asks_for_them()
        {
            Assert.Equal("Set Variable ENABLE_STUDIO_FLAKY_TESTS", new FlakyFactAttribute().Skip);
            Assert.StartsWith("Requires TestRun environment variable with value AllTests", new NightlyTestUIFactAttribute().Skip);
        }

        [Fact]
        public void Invariant_culture_is_set_for_the_test_and_put_back_after_it()
        {
            var before = Thread.CurrentThread.CurrentCulture;
            var attribute = new InvariantCultureAttribute();

            attribute.Before(null);
            Assert.Same(CultureInfo.InvariantCulture, Thread.CurrentThread.CurrentCulture);
            attribute.After(null);

            Assert.Same(before, Thread.CurrentThread.CurrentCulture);
        }

        [Fact]
        public void Collections_compare_by_a_comparer_in_order_or_in_any_order()
        {
            new[] { 1, 2 }.ShouldBe(new[] { "1", "2" }, (a, e) => a.ToString() == e);
            new[] { 2, 1 }.ShouldBe(new[] { "1", "2" }, (a, e) => a.ToString() == e, ignoreOrder: true);
            Assert.ThrowsAny<XunitException>(() => new[] { 2, 1 }.ShouldBe(new[] { "1", "2" }, (a, e) => a.ToString() == e));
        }

        [Fact]
        public async Task Cancelled_tasks_and_timeouts_are_checked()
        {
            await Task.FromCanceled(new CancellationToken(true)).ShouldBeCanceledAsync();
            await Task.CompletedTask.WaitWithTimeout(100);
            var late = await Assert.ThrowsAsync<ShouldAssertException>(() => Task.Delay(5000).WaitWithTimeout(10, "too slow"));
            Assert.Contains("too slow", late.Message);
        }

        [Fact]
        public void Event_subscriptions_on_a_mock_are_checked_exactly()
        {
            var mock = new Mock<IProjectService>();
            mock.Object.ProjectOpened += (s, e) => { };
            mock.Object.ProjectClosed += (s, e) => { };

            EventHandlerUtils.AssertEventAdd(mock, "ProjectClosed", "ProjectOpened");
            Assert.ThrowsAny<Exception>(() => EventHandlerUtils.AssertEventAdd(mock, "ProjectOpened"));
        }

        [Fact]
        public void The_in_memory_extended_file_system_grants_the_asked_access_unless_a_handler_changes_it()
        {
            var fileSystem = new MockExtendedFileSystem(new System.Collections.Generic.Dictionary<string, MockFileData> { ["/p/Main.xaml"] = new MockFileData("<x/>") });
            var file = (System.IO.Abstractions.FileSystemInfoBase)fileSystem.FileInfo.New("/p/Main.xaml");

            var granted = fileSystem.BeginAccessAsync(new BeginAccessArgs(file, AccessMode.ReadOnly)).Result;
            Assert.Equal(AccessMode.ReadOnly, granted.AccessMode);

            fileSystem.OnBeginAccess += (s, e) => e.Result.Cancel();
            Assert.True(((BeginAccessResult)fileSystem.BeginAccessAsync(new BeginAccessArgs(file, AccessMode.ReadWrite)).Result).IsCanceled);

            fileSystem.SendToTrash(file);
            Assert.False(fileSystem.File.Exists("/p/Main.xaml"));
        }

        [Fact]
        public void A_read_only_file_info_follows_its_attributes()
        {
            var fileSystem = new FileSystemMock();
            var info = fileSystem.CreateFileInfo("/p/a.txt", isReadOnly: true).Object;
            Assert.True(info.IsReadOnly);

            info.Attributes = FileAttributes.Normal;
            Assert.False(info.IsReadOnly);

            var folder = fileSystem.CreateDirectoryInfo("/p", setupFromDirectoryName: true, exists: true);
            Assert.Same(folder.Object, fileSystem.DirectInfoFactoryMock.Object.New("/p"));
            Assert.Equal("/", fileSystem.SetupParent("/p", "/").Object.FullName);
            Assert.Equal("/", fileSystem.DirectoryMock.Object.GetParent("/p").FullName);
        }

        [Fact]
        public void The_sample_governance_policy_reads_into_the_policy_model()
        {
            var policy = DummyRoboticsOpsResponseFactory.Response;

            Assert.Equal("RoboticsOpsPolicy", policy.PolicyName);
            Assert.Equal(30, policy.Availability);
            policy.ShouldHaveSameJson(Newtonsoft.Json.JsonConvert.DeserializeObject<UiPath.Studio.Orchestrator.RoboticsOps.Model.RoboticsOpsResponse>(DummyRoboticsOpsResponseFactory.JsonResponse));
        }
    }
}
