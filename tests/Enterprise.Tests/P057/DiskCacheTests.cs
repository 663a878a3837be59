using System;
using System.IO.Abstractions.TestingHelpers;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Entitlements;
using UiPath.Studio.Contracts.Features;
using UiPath.Studio.Features.Desktop.Entitlements;
using Xunit;

namespace Enterprise.Tests.P057
{
    public class DiskCacheTests
    {
        private const string Folder = "/profile/entitlements";

        private sealed class Paths : IPathConstants
        {
            public string LocalPackagesFolder => "/packages";
            public string DefaultProjectFolder => "/projects";
            public string EntitlementsStorageFolder => Folder;
            public string ProjectTemplatesFolder => Folder;
            public string ProductFolder => "/product";
            public string SettingsFilePath => null;
            public string UsageHistoryFilePath => null;
            public string PluginsFolder => null;
            public string SetupExtensionsExecutable => null;
            public string NativeLibrariesFolder => null;
            public string AssistantFolder => null;
            public string AssistantExecutableName => null;
            public string CustomProjectTemplatesFolder => null;
            public string FavoriteActivitiesXml => null;
            public string RecentActivitiesXml => null;
        }

        private sealed class Processes : IProcessService, IProcess
        {
            public IProcess GetProcessById(int processId) => null;
            public IProcess GetCurrentProcess() => this;
            public bool EnableRaisingEvents { get; set; }
            public string MainModuleFileName => "/app/Designer.exe";
            public event EventHandler Exited;
            public int Id => 1;
            public bool HasExited => false;
            public void Dispose() { }
            public void Kill() { }
        }

        private static DiskCache Cache(MockFileSystem fileSystem) => new(new Processes(), fileSystem, new Paths());

        [Fact]
        public void Trusted_granted_entitlements_are_saved_and_read_back_as_candidates()
        {
            var fileSystem = new MockFileSystem();
            var granted = new PartialFeatureValue<bool>(true, FeatureResolveState.Trusted);
            var unresolved = new PartialFeatureValue<bool>(true, FeatureResolveState.Unresolved);
            var denied = new PartialFeatureValue<bool>(false, FeatureResolveState.Trusted);

            Cache(fileSystem).Update(new[] { KnownEntitlements.Debug, KnownEntitlements.Forms, KnownEntitlements.Profiling },
                e => e == KnownEntitlements.Debug ? granted : e == KnownEntitlements.Forms ? unresolved : denied);

            Assert.True(fileSystem.FileExists(Folder + "/Designer.cache.json"));
            var cache = Cache(fileSystem);
            cache.Load();
            Assert.True(cache.GetValue("Debug"));
            Assert.False(cache.GetValue("Forms"));
            Assert.False(cache.GetValue("Profiling"));

            cache.MarkAsConsumed("Debug");
            Assert.False(cache.GetValue("Debug"));
        }

        [Fact]
        public void A_missing_or_unreadable_cache_gives_no_candidates()
        {
            var fileSystem = new MockFileSystem();
            var cache = Cache(fileSystem);
            cache.Load();
            Assert.False(cache.GetValue("Debug"));

            fileSystem.AddFile(Folder + "/Designer.cache.json", new MockFileData("not json"));
            cache.Load();
            Assert.False(cache.GetValue("Debug"));
        }
    }
}
