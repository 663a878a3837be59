using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Core.Plugins;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Wrappers;
using Xunit;

namespace Enterprise.Tests.P335
{
    /// <summary>The plug-in scanner behind the onboarding's source control page, and the IPC server core of the database hand-off host.</summary>
    public class PluginsAndIpcTests
    {
        private sealed class Profile : IProfile
        {
            private readonly string[] _flags;

            public Profile(params string[] flags)
            {
                _flags = flags;
            }

            public string ProfileKey => "Development";

            public bool IsAvailable => true;

            public bool GetFlag(string flagName) => _flags.Contains(flagName);
            public bool GetFlag(string flagName, bool ignoreUserSettings) => GetFlag(flagName);
            public string DisplayName => ProfileKey;
            public bool IsUserSelectable => true;
            public System.Collections.Generic.IEnumerable<string> GetValues(string key) => System.Linq.Enumerable.Empty<string>();
        }

        private static void WritePlugin(string folder, string name, params (string Key, string Value)[] metadata)
        {
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Save, folder);
            builder.DefineDynamicModule(name, name + ".dll");
            var constructor = typeof(AssemblyMetadataAttribute).GetConstructor(new[] { typeof(string), typeof(string) });
            foreach (var (key, value) in metadata)
            {
                builder.SetCustomAttribute(new CustomAttributeBuilder(constructor, new object[] { key, value }));
            }

            builder.Save(name + ".dll");
        }

        [Fact]
        public void The_scanner_finds_the_plugins_that_name_a_category_with_their_texts()
        {
            var folder = Path.Combine(Path.GetTempPath(), "p335-plugins-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Git"));
            try
            {
                var gitName = "GitPlugin" + Guid.NewGuid().ToString("N");
                WritePlugin(Path.Combine(folder, "Git"), gitName, ("PluginCategory", "SourceControl"), ("PluginDisplayName", "Git"), ("PluginDescription", "Git repositories"));
                WritePlugin(folder, "Helper" + Guid.NewGuid().ToString("N"));
                File.WriteAllText(Path.Combine(folder, "notes.dll"), "not an assembly");

                var plugins = new PluginScanner(new Profile()) { PluginsDirectory = folder }.GetPlugins();

                var git = Assert.Single(plugins).Metadata;
                Assert.Equal(gitName, git.Key);
                Assert.Equal("SourceControl", git.Category);
                Assert.Equal("Git", git.UiMetadata.DisplayName);
                Assert.Equal("Git repositories", git.UiMetadata.Description);
                Assert.Null(git.UiMetadata.GetIconDictionaryPackUri);
            }
            finally
            {
                try { Directory.Delete(folder, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
        }

        [Fact]
        public void A_missing_plugins_folder_gives_none_and_a_profile_flag_turns_a_category_off()
        {
            var scanner = new PluginScanner(new Profile()) { PluginsDirectory = Path.Combine(Path.GetTempPath(), "p335-none-" + Guid.NewGuid().ToString("N")) };

            Assert.Empty(scanner.GetPlugins());
            Assert.True(new PluginFilter(new Profile()).ShouldLoad("SourceControl"));
            Assert.False(new PluginFilter(new Profile("DisableSourceControl")).ShouldLoad("SourceControl"));
        }

        private sealed class Server : IpcServerCore
        {
            public Server() : base(provider => new ServiceHostBuilderWrapper(provider))
            {
            }

            public Task Run(IServiceHostBuilder builder) => BuildAndRun(builder);

            public Task<bool> Started => _serverStarted.Task;

            public ServiceHostBuilderWrapper NewBuilder() => _hostBuilderFactory(new ServiceCollection().BuildServiceProvider());
        }

        [Fact]
        public async Task A_host_that_cannot_be_built_reports_that_the_server_did_not_start()
        {
            using var server = new Server();

            await Assert.ThrowsAsync<InvalidOperationException>(() => server.Run(server.NewBuilder().AddEndpoint(typeof(IDisposable), server)));

            Assert.False(await server.Started);
        }
    }
}
