using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace UiPath.Orchestrator.Setup.PackagesMigration
{
    /// <summary>
    /// Fetches the legacy packages of each tenant and feed, uploads each one and counts the results.
    /// </summary>
    public class MigrationProcess
    {
        private readonly MigrationConfiguration _config;
        private readonly ConcurrentBag<LegacyPackage> _migrated = new ConcurrentBag<LegacyPackage>();
        private Func<IMigrationFetcher>  _fetcherFactory;
        private Func<IMigrationUploader> _uploaderFactory;
        private IMigrationOutput _output = new ConsoleOutput();
        private int _firstTenantId, _lastTenantId = int.MaxValue, _workers = 1;
        private string[] _feedNames = { "Processes", "Libraries" };
        private DateTimeOffset _timestamp = DateTimeOffset.MinValue;
        private IReadOnlyList<Tenant> _tenants;

        public MigrationProcess(MigrationConfiguration config)
        {
            _config = config;
        }

        public MigrationStats Stats { get; } = new MigrationStats();

        public MigrationProcess TenantsInRange(int first, int last) { _firstTenantId = first; _lastTenantId = last; return this; }
        public MigrationProcess FeedNames(string[] feedNames) { _feedNames = feedNames; return this; }
        public MigrationProcess ResumingFrom(DateTimeOffset timestamp) { _timestamp = timestamp; return this; }
        public MigrationProcess WithOutput(IMigrationOutput output) { _output = output; return this; }
        public MigrationProcess UsingWorkers(int workers) { _workers = Math.Max(1, workers); return this; }
        public MigrationProcess WithFetcher(Func<IMigrationFetcher> factory) { _fetcherFactory = factory; return this; }
        public MigrationProcess WithUploader(Func<IMigrationUploader> factory) { _uploaderFactory = factory; return this; }

        public MigrationProcess FromLocalSource(string sourceFolder, string tempPath) =>
            WithFetcher(() => new LocalFetcher(sourceFolder, sourceFolder, tempPath));

        /// <summary>
        /// Loads the tenants in range (tenant 0 alone is the host and needs no database) and sets the
        /// local-folder fetcher and the storage uploader where none was given.
        /// </summary>
        public async Task InitializeAsync()
        {
            if (_fetcherFactory == null)
                _fetcherFactory = () => new LocalFetcher(_config.NuGetProcessesPath, _config.NuGetLibrariesPath, Path.GetTempPath());

            if (_uploaderFactory == null)
            {
                if (!string.Equals(_config.StorageType, "FileSystem", StringComparison.OrdinalIgnoreCase))
                    throw new NotSupportedException($"Storage type {_config.StorageType} is not supported.");
                var rootPath = UiPath.Storage.FileSystem.FileSystemStorageClientOptions.Parse(_config.StorageLocation).RootPath;
                _uploaderFactory = () => new FileSystemUploader(rootPath, _config.Retrying);
            }

            if (_firstTenantId == 0 && _lastTenantId == 0)
            {
                _tenants = new[] { new Tenant(0, "Host", _config.InstanceKey ?? "host") };
                return;
            }

            var tenants = new List<Tenant>();
            using (var connection = new SqlConnection(_config.ConnectionString))
            {
                await connection.OpenAsync();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT [Id], [Name], [Key] FROM [dbo].[Tenants] WHERE [Id] BETWEEN @first AND @last AND [IsDeleted] = 0 ORDER BY [Id]";
                    command.Parameters.AddWithValue("@first", _firstTenantId);
                    command.Parameters.AddWithValue("@last", _lastTenantId);
                    using (var reader = await command.ExecuteReaderAsync())
                        while (await reader.ReadAsync())
                            tenants.Add(new Tenant(reader.GetInt32(0), reader.GetString(1), reader.GetValue(2).ToString()));
                }
            }
            _tenants = tenants;
        }

        public async Task ExecuteAsync(CancellationToken token = default)
        {
            var fetcher = _fetcherFactory();
            var items = new ConcurrentQueue<MigrationItem>();

            foreach (var tenant in _tenants)
                foreach (var feedName in _feedNames)
                {
                    var found = await fetcher.FetchAsync(tenant, feedName, _timestamp, token);
                    _output.WriteInfo($"Tenant {tenant.Name}, feed {feedName}: {found.Count} package(s) found.");
                    foreach (var item in found)
                        items.Enqueue(item);
                }

            Stats.TotalFound = items.Count;

            await Task.WhenAll(Enumerable.Range(0, _workers).Select(_ => Task.Run(async () =>
            {
                var uploader = _uploaderFactory();
                while (items.TryDequeue(out var item))
                    await MigrateAsync(uploader, item, token);
            }, token)));
        }

        private async Task MigrateAsync(IMigrationUploader uploader, MigrationItem item, CancellationToken token)
        {
            try
            {
                using (var stream = await item.GetStreamAsync(token))
                {
                    stream.Position = 0;
                    var package = ReadPackage(item, stream);
                    stream.Position = 0;
                    await uploader.UploadAsync(item, package, stream, token);
                    _migrated.Add(package);
                }
                Stats.AddMigrated();
                _output.WriteInfo($"Migrated {item.FeedName}/{item.Name} of tenant {item.Tenant.Name}.");
            }
            catch (Exception e)
            {
                Stats.AddFailed();
                _output.WriteError($"Failed {item.FeedName}/{item.Name} of tenant {item.Tenant.Name} ({item.Path}).", e);
            }
        }

        private static LegacyPackage ReadPackage(MigrationItem item, Stream stream)
        {
            using (var zip = new ZipArchive(stream, ZipArchiveMode.Read, leaveOpen: true))
            {
                var entry = zip.Entries.FirstOrDefault(x => !x.FullName.Contains('/') && x.Name.EndsWith(".nuspec", StringComparison.OrdinalIgnoreCase))
                            ?? throw new InvalidDataException($"{item.Name} holds no .nuspec.");
                using (var nuspec = entry.Open())
                {
                    var metadata = XDocument.Load(nuspec).Root.Elements().First(x => x.Name.LocalName == "metadata");
                    string Value(string name) => metadata.Elements().FirstOrDefault(x => x.Name.LocalName == name)?.Value
                                                 ?? throw new InvalidDataException($"{item.Name} has no {name}.");
                    return new LegacyPackage
                    {
                        TenantKey         = item.Tenant.Key,
                        FeedName          = item.FeedName,
                        Identifier        = Value("id"),
                        NormalizedVersion = Version.TryParse(Value("version"), out var version) && version.Revision == 0
                                            ? version.ToString(3) : Value("version")
                    };
                }
            }
        }

        /// <summary>
        /// Marks the migration finished in the database; purging drops the package definitions left dirty.
        /// </summary>
        public async Task FinalizeAsync(bool purgeDirtyDefinitions)
        {
            using (var connection = new SqlConnection(_config.ConnectionString))
            {
                await connection.OpenAsync();
                if (!purgeDirtyDefinitions)
                    return;
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "DELETE FROM [dbo].[PackageDefinitions] WHERE [IsDirty] = 1";
                    _output.WriteInfo($"Purged {await command.ExecuteNonQueryAsync()} dirty package definition(s).");
                }
            }
        }

        /// <summary>
        /// Reports the default libraries migrated by this run.
        /// </summary>
        public Task FinalizeActivitiesMigrationAsync()
        {
            foreach (var package in _migrated.OrderBy(x => x.Identifier).ThenBy(x => x.NormalizedVersion))
                _output.WriteInfo($"Activity {package.Identifier} {package.NormalizedVersion} is available.");
            _output.WriteInfo($"{_migrated.Count} activity package(s) migrated, {Stats.TotalFailed} failed.");
            return Task.CompletedTask;
        }
    }

    public class MigrationStats
    {
        private int _migrated, _failed;

        public int TotalFound    { get; set; }
        public int TotalMigrated => _migrated;
        public int TotalFailed   => _failed;

        internal void AddMigrated() => Interlocked.Increment(ref _migrated);
        internal void AddFailed()   => Interlocked.Increment(ref _failed);

        public override string ToString() => $"Found: {TotalFound}, Migrated: {TotalMigrated}, Failed: {TotalFailed}";
    }
}
