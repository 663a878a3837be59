using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.IO.Abstractions.TestingHelpers;
using System.Linq;
using Enterprise.Tests.P221;
using UiPath.NuGet;
using UiPath.PackageExplorer.Core.Services;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App.Project;
using UiPath.Studio.App.Wrappers;
using UiPath.Studio.Contracts.Wrappers;
using UiPath.Studio.Platform.Updater.Services;
using Xunit;

namespace Enterprise.Tests.P260
{
    /// <summary>The tests share the cache's one named mutex, so they run one at a time.</summary>
    [CollectionDefinition("P260", DisableParallelization = true)]
    public sealed class UpdaterCollection
    {
    }

    internal sealed class RecordingTelemetry : ITelemetryProvider
    {
        public List<(string Name, (string Name, object Value)[] Properties)> Events { get; } = new();

        public void FireEvent(string eventName, params (string Name, object Value)[] properties) => Events.Add((eventName, properties));
    }

    /// <summary>The mutex factory of the program, remembering the names it opened.</summary>
    internal sealed class NamingMutexFactory : IMutexFactory
    {
        private readonly MutexFactory _inner = new();
        public string LastName { get; private set; }

        public IMutex Create(bool initiallyOwned, string name, ref bool createdNew)
        {
            LastName = name;
            return _inner.Create(initiallyOwned, name, ref createdNew);
        }
    }

    /// <summary>
    /// The updater's services as the program joins them, over local folder feeds listed in a NuGet.Config,
    /// a product folder and a bundled package list under the test's folder.
    /// </summary>
    internal sealed class UpdaterFixture : IDisposable
    {
        /// <summary>The author that the search accepts: the root of the code's namespace.</summary>
        public static readonly string Maker = typeof(PackageCacheService).Namespace.Split('.')[0];

        /// <summary>The platform package, kept for both .NET and .NET Framework.</summary>
        public static readonly string PlatformId = PackageCacheService.PackagesToCache.Last().packageId;

        public TempFolder Temp { get; } = new();
        public FixedPathConstants Paths { get; }
        public RecordingTelemetry Telemetry { get; } = new();
        public NamingMutexFactory Mutexes { get; } = new();
        public PackageCachePersistenceService Persistence { get; }
        public FeedService Feeds { get; }
        public FeedHelperWrapper FeedHelper { get; } = new();

        /// <summary>Each feed is a local folder of the test's folder, named as the feed.</summary>
        public UpdaterFixture(params (string Name, bool Enabled)[] feeds)
        {
            Paths = new FixedPathConstants { ProductFolder = Temp.Sub("product") };
            Persistence = new PackageCachePersistenceService(new FileSystem(), Paths, Mutexes, Telemetry);
            var user = Temp.Sub("user");
            FeedsTests.WriteConfig(user, feeds.Select(f => (f.Name, Feed(f.Name))).ToArray(), feeds.Where(f => !f.Enabled).Select(f => f.Name).ToArray());
            Feeds = new FeedService(FeedsTests.Persistence(user));
        }

        public string Feed(string name) => Temp.Sub(name);

        public PackageSearchService Search() => new(Feeds, FeedHelper);

        /// <summary>The bundled package list for the framework, over a file system holding only the listed files.</summary>
        public static BundledPackageService Bundle(TargetFramework targetFramework, string packageInfo, params string[] files)
        {
            var dir = BundleDir(targetFramework);
            var fileSystem = new MockFileSystem(files.ToDictionary(f => Path.Combine(dir, f), _ => new MockFileData("x")));
            if (packageInfo != null)
            {
                fileSystem.AddFile(Path.Combine(dir, BundledPackageService.PackageInfoFileName), new MockFileData(packageInfo));
            }

            return new BundledPackageService(fileSystem);
        }

        public static string BundleDir(TargetFramework targetFramework) =>
            Path.Combine(Path.GetDirectoryName(typeof(BundledPackageService).Assembly.Location), BundledPackageService.BundledPackageFolderName, targetFramework.Moniker());

        public PackageCacheService Cache(BundledPackageService bundle, bool checkSignatures = false, bool attended = true) =>
            new(() => attended ? Search() : null, Persistence, new PackageManager(), new FileSystem(), bundle, () => attended ? FeedHelper : null,
                new FileCertificatePublicKeyProvider(new FileSystem()))
            {
                CheckSignatures = checkSignatures,
            };

        public void Dispose() => Temp.Dispose();
    }
}
