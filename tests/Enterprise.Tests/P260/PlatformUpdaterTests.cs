using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Enterprise.Tests.P221;
using UiPath.NuGet;
using UiPath.PackageExplorer.Core.Services.Interfaces;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Wrappers;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.Platform.Contracts.Updater.Interfaces;
using UiPath.Studio.Platform.Updater.Configuration;
using UiPath.Studio.Platform.Updater.Services;
using UiPath.Studio.Platform.Updater.Services.Interfaces;
using Xunit;
using static Enterprise.Tests.P260.UpdaterFixture;

namespace Enterprise.Tests.P260
{
    [Collection("P260")]
    public class PlatformUpdaterTests
    {
        private sealed class Profile(string key) : IProfile
        {
            public string ProfileKey => key;
            public bool GetFlag(string flagName) => false;
            public bool GetFlag(string flagName, bool ignoreUserSettings) => GetFlag(flagName);
            public string DisplayName => ProfileKey;
            public bool IsUserSelectable => true;
            public System.Collections.Generic.IEnumerable<string> GetValues(string key) => System.Linq.Enumerable.Empty<string>();
            public bool IsAvailable => true;
        }

        private static string CacheDir(UpdaterFixture f, string moniker) => Path.Combine(f.Paths.ProductFolder, "Platform", "v1", moniker);

        private static Dictionary<string, PackageCacheEntry> Candidate(string version) =>
            new() { ["Pkg"] = new PackageCacheEntry("Pkg") { Version = version, Files = new List<string> { "/x.dll" } } };

        [Fact]
        public async Task Updating_caches_the_newest_makers_package_and_serves_it_while_it_beats_the_bundle_and_its_files_exist()
        {
            using var f = new UpdaterFixture(("Main feed", true), ("Other", true));
            Nupkg.Make(f.Feed("Main feed"), PlatformId, "1.0.0", Maker, framework: "net5.0");
            Nupkg.Make(f.Feed("Main feed"), PlatformId, "2.0.0", Maker, false, "net5.0", ("Dep.Lib", "1.0.0"));
            Nupkg.Make(f.Feed("Main feed"), "Dep.Lib", "1.0.0", Maker, framework: "net5.0");
            Nupkg.Make(f.Feed("Other"), PlatformId, "3.0.0", "Someone", framework: "net5.0");
            var cache = f.Cache(Bundle(TargetFramework.Net5, $"Bundled.dll, {PlatformId}, 1.5.0", "Bundled.dll"));

            await cache.UpdateCacheFromAvailableFeeds(CancellationToken.None, TargetFramework.Net6);

            var info = cache.GetPackageInfo(PlatformId, TargetFramework.Net6);
            var dll = Path.Combine(CacheDir(f, "net5.0"), PlatformId, "Main_feed", PlatformId, "2.0.0", "lib", "net5.0", PlatformId + ".dll");
            Assert.Equal("2.0.0", info.Version.ToString());
            Assert.Equal(new[] { dll }, info.Files);
            Assert.Equal(new[] { PlatformId }, cache.GetPackagesInfo(TargetFramework.Net5).Select(p => p.PackageId));
            var saved = Assert.Single(f.Telemetry.Events);
            Assert.Equal(PackageCachePersistenceService.UpdateCacheAnalyticsEvent, saved.Name);
            Assert.Contains((PlatformId, (object)"2.0.0"), saved.Properties);

            var newerBundle = f.Cache(Bundle(TargetFramework.Net5, $"B.dll, {PlatformId}, 9.0.0", "B.dll"));
            Assert.Equal("9.0.0", newerBundle.GetPackageInfo(PlatformId, TargetFramework.Net5).Version.ToString());

            File.Delete(dll);
            Assert.Equal("1.5.0", cache.GetPackageInfo(PlatformId, TargetFramework.Net5).Version.ToString());
            Assert.Null(f.Persistence.GetCurrentRecord(TargetFramework.Net5).Entries);
        }

        [Fact]
        public async Task Packages_without_a_known_signature_are_not_cached()
        {
            using var f = new UpdaterFixture(("Main", true));
            Nupkg.Make(f.Feed("Main"), PlatformId, "2.0.0", Maker, framework: "net5.0");
            var cache = f.Cache(Bundle(TargetFramework.Net5, null), checkSignatures: true);

            await cache.UpdateCacheFromAvailableFeeds(CancellationToken.None, TargetFramework.Net5);

            Assert.Null(cache.GetPackageInfo(PlatformId, TargetFramework.Net5));
            Assert.Empty(f.Telemetry.Events);

            var fileSystem = new FileSystem();
            var provider = new FileCertificatePublicKeyProvider(fileSystem);
            var dir = f.Temp.Sub("signed");
            var signature = Path.Combine(dir, PackageCacheService.SignatureFileName);
            using var rsa = RSA.Create(2048);
            using var certificate = new CertificateRequest("CN=Someone", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)
                .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            var cms = new SignedCms(new ContentInfo(new byte[] { 1, 2, 3 }));
            cms.ComputeSignature(new CmsSigner(certificate));
            File.WriteAllBytes(signature, cms.Encode());
            Assert.False(PackageCacheService.CheckNugetPackageSignature(fileSystem, provider, dir, out var found));
            Assert.Null(found);

            File.WriteAllBytes(signature, new byte[] { 1, 2, 3 });
            Assert.False(PackageCacheService.CheckNugetPackageSignature(fileSystem, provider, dir, out _));
        }

        [Fact]
        public async Task Search_returns_each_enabled_feeds_latest_version_by_the_maker_newest_first()
        {
            using var f = new UpdaterFixture(("A", true), ("B", true), ("C", true), ("Off", false));
            Nupkg.Make(f.Feed("A"), PlatformId, "1.0.0", Maker);
            Nupkg.Make(f.Feed("A"), PlatformId, "2.0.0", Maker);
            Nupkg.Make(f.Feed("B"), PlatformId, "4.0.0", "Someone");
            Nupkg.Make(f.Feed("C"), PlatformId, "1.5.0", Maker);
            Nupkg.Make(f.Feed("Off"), PlatformId, "5.0.0", Maker);

            var results = await f.Search().Search(PlatformId, CancellationToken.None);

            Assert.Equal(new[] { ("2.0.0", "A"), ("1.5.0", "C") }, results.Select(r => (r.Version.ToString(), r.Feed.Name)));
        }

        [Fact]
        public async Task Background_update_waits_for_the_feeds_and_runs_once_the_interval_has_passed()
        {
            using var f = new UpdaterFixture(("Main", true));
            Nupkg.Make(f.Feed("Main"), PlatformId, "2.0.0", Maker, framework: "net5.0");
            var cache = f.Cache(Bundle(TargetFramework.Net5, null));
            using var service = new ShellPlatformUpdateService(cache, f.Feeds);

            service.TriggerUpdate();
            await service.UpdateTask;
            Assert.Null(cache.GetLastCheckTime());

            f.Feeds.GetAllEnabled();
            await service.UpdateTask;
            Assert.NotNull(cache.GetLastCheckTime());
            Assert.Equal("2.0.0", cache.GetPackageInfo(PlatformId, TargetFramework.Net5).Version.ToString());

            var checkFile = Path.Combine(f.Paths.ProductFolder, "Platform", "v1", PackageCachePersistenceService.CheckTimestampFileName);
            async Task<DateTime> Run(int? interval, int daysAgo)
            {
                File.SetLastWriteTimeUtc(checkFile, DateTime.UtcNow.AddDays(-daysAgo));
                service.GetGovernedUpdateInterval = () => interval;
                service.TriggerUpdate();
                await service.UpdateTask;
                return File.GetLastWriteTimeUtc(checkFile);
            }

            Assert.True(await Run(null, 3) < DateTime.UtcNow.AddDays(-2));
            Assert.True(await Run(0, 8) < DateTime.UtcNow.AddDays(-7));
            Assert.True(await Run(5, 6) > DateTime.UtcNow.AddMinutes(-1));
        }

        [Fact]
        public void Cache_file_is_written_for_new_newer_or_unparsable_versions_and_a_corrupt_file_reads_as_empty()
        {
            using var f = new UpdaterFixture();
            var persistence = f.Persistence;

            persistence.Update(TargetFramework.Net5, Candidate("2.0.0"));
            persistence.Update(TargetFramework.Net5, Candidate("1.0.0"));
            Assert.Equal("2.0.0", persistence.GetCurrentRecord(TargetFramework.Net5).Entries["Pkg"].Version);
            persistence.Update(TargetFramework.Net5, Candidate("not a version"));
            persistence.Update(TargetFramework.Net5, Candidate("3.0.0"));

            Assert.Equal(3, f.Telemetry.Events.Count);
            var entry = persistence.GetCurrentRecord(TargetFramework.Net5).Entries["Pkg"];
            Assert.Equal(("Pkg", "3.0.0", "/x.dll"), (entry.PackageId, entry.Version, entry.Files.Single()));
            Assert.Null(persistence.GetCurrentRecord(TargetFramework.NetFramework).Entries);
            Assert.Equal(Path.Combine(CacheDir(f, "net461")), persistence.GetCacheDirectory(TargetFramework.NetFramework));

            File.WriteAllText(Path.Combine(CacheDir(f, "net5.0"), PackageCachePersistenceService.CacheFileName), "{ not json");
            Assert.Null(persistence.GetCurrentRecord(TargetFramework.Net5).Entries);
        }

        [Fact]
        public void A_cache_lock_held_elsewhere_refuses_resets_but_lets_reads_through()
        {
            using var f = new UpdaterFixture();
            f.Persistence.Update(TargetFramework.Net5, Candidate("1.0.0"));
            var name = f.Mutexes.LastName;
            using var held = new ManualResetEventSlim();
            using var release = new ManualResetEventSlim();
            var holder = new Thread(() =>
            {
                var created = false;
                using (new MutexFactory().Create(true, name, ref created))
                {
                    held.Set();
                    release.Wait();
                }
            });
            holder.Start();
            held.Wait();
            try
            {
                f.Persistence.Reset(TargetFramework.Net5);
                Assert.Equal("1.0.0", f.Persistence.GetCurrentRecord(TargetFramework.Net5).Entries["Pkg"].Version);
            }
            finally
            {
                release.Set();
                holder.Join();
            }

            f.Persistence.Reset(TargetFramework.Net5);
            Assert.Null(f.Persistence.GetCurrentRecord(TargetFramework.Net5).Entries);
        }

        [Fact]
        public void Bundled_list_keeps_existing_files_with_the_first_parsable_version_of_each_package()
        {
            var bundle = Bundle(TargetFramework.Net5, string.Join("\n",
                $"a.dll, {PlatformId}, 1.0.0",
                $"b.dll, {PlatformId}, 7.0.0",
                "missing.dll, Other, 1.0.0",
                "c.dll, Bad, not-a-version",
                "too, many, parts, here",
                ", Empty, 1.0.0",
                "d.dll, Other2, 2.0.0"), "a.dll", "b.dll", "c.dll", "d.dll");
            var dir = BundleDir(TargetFramework.Net5);

            var info = bundle.GetPackageInfo(PlatformId, TargetFramework.Net5);
            Assert.Equal("1.0.0", info.Version.ToString());
            Assert.Equal(new[] { Path.Combine(dir, "a.dll"), Path.Combine(dir, "b.dll") }, info.Files);
            Assert.Null(bundle.GetPackageInfo("Other", TargetFramework.Net5));
            Assert.Null(bundle.GetPackageInfo("Bad", TargetFramework.Net5));
            Assert.Equal("2.0.0", bundle.GetPackageInfo("Other2", TargetFramework.Net5).Version.ToString());
            Assert.Equal(new[] { PlatformId }, bundle.GetPackagesInfo(TargetFramework.Net6).Select(p => p.PackageId));
            Assert.Null(Bundle(TargetFramework.NetFramework, null).GetPackageInfo(PlatformId, TargetFramework.NetFramework));
        }

        [Fact]
        public async Task Registry_offers_search_and_background_update_only_outside_the_console_profile()
        {
            using var f = new UpdaterFixture(("Main", true));
            Nupkg.Make(f.Feed("Main"), PlatformId, "2.0.0", Maker, framework: "net5.0");
            IServiceLocator Locator(IProfile profile)
            {
                var locator = UiPath.Studio.App.ServiceLocator.ServiceLocator.New();
                locator.RegisterInstance<IFileSystem>(new FileSystem());
                locator.RegisterInstance<IPathConstants>(f.Paths);
                locator.RegisterInstance<IMutexFactory>(new MutexFactory());
                locator.RegisterInstance<ITelemetryProvider>(f.Telemetry);
                locator.RegisterInstance<IPackageManager>(new PackageManager());
                locator.RegisterInstance<IFeedService>(f.Feeds);
                ServiceRegistry.Register(locator, profile);
                ServiceRegistry.Initialize(locator, profile, () => 5);
                return locator;
            }

            var console = Locator(new Profile(ProfileKeys.Console));
            Assert.Null(console.ResolveType<IPlatformPackageSearchService>());
            var consoleCache = console.ResolveType<IPackageCacheService>();
            await consoleCache.UpdateCacheFromAvailableFeeds(CancellationToken.None);
            consoleCache.SaveCheckTime();
            Assert.Null(consoleCache.GetLastCheckTime());

            var attended = Locator(new Profile("Development"));
            Assert.IsType<PackageSearchService>(attended.ResolveType<IPlatformPackageSearchService>());
            var update = (ShellPlatformUpdateService)attended.ResolveType<IShellPlatformUpdateService>();
            Assert.Equal(5, update.GetGovernedUpdateInterval());
            f.Feeds.GetAllEnabled();
            await update.UpdateTask;
            Assert.NotNull(attended.ResolveType<IPackageCacheService>().GetLastCheckTime());
        }

        [Fact]
        public void Restore_folder_names_are_sanitized_and_cut_or_hashed_when_nothing_is_left()
        {
            Assert.Equal("My_Feed", PackageCacheService.GetRestoreFolderName("My Feed"));
            Assert.Equal("ab", PackageCacheService.GetRestoreFolderName("a/b"));
            Assert.Equal(new string('a', 24), PackageCacheService.GetRestoreFolderName(new string('a', 40)));
            Assert.Matches("^[0-9a-f]{8}$", PackageCacheService.GetRestoreFolderName("///"));
            Assert.NotEqual(PackageCacheService.GetRestoreFolderName("///"), PackageCacheService.GetRestoreFolderName(null));
        }
    }
}
