// Stand-in for the NuGet feed server's core library (not served here), written from its callers: a
// folder of .nupkg files read and written through NuGet.Core, with an index of package metadata
// that other nodes' changes are applied to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NuGet.Server.Core.Logging
{
    public enum LogLevel
    {
        Verbose,
        Info,
        Warning,
        Error
    }

    public interface ILogger
    {
        void Log(LogLevel level, string message, params object[] args);
    }
}

namespace NuGet.Server.Core.Infrastructure
{
    using NuGet.Server.Core.Logging;

    public interface ISettingsProvider
    {
        bool GetBoolSetting(string key, bool defaultValue);
    }

    /// <summary>
    /// The metadata of a package in the feed.
    /// </summary>
    public class ServerPackage
    {
        public ServerPackage() { }

        public ServerPackage(IPackage package)
        {
            Id = package.Id;
            Version = package.Version;
            Title = package.Title;
            Description = package.Description;
            Authors = package.Authors == null ? null : string.Join(",", package.Authors);
            Listed = package.Listed;
        }

        public string Id { get; set; }
        public SemanticVersion Version { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Authors { get; set; }
        public bool Listed { get; set; } = true;

        public override string ToString() => Id + " " + Version;
    }

    public class PackageChangedEventArgs : EventArgs
    {
        public PackageChangedEventArgs(ServerPackage package) { Package = package; }

        public ServerPackage Package { get; }
    }

    public interface IServerPackageRepository : IPackageRepository
    {
        event EventHandler<PackageChangedEventArgs> PackageAdded;
        event EventHandler<PackageChangedEventArgs> PackageRemoved;
        void RemovePackage(ServerPackage package);
        void AddPackageMetadata(ServerPackage package);
        void RemovePackageMetadata(string packageId, SemanticVersion version);
    }

    /// <summary>
    /// Packages are stored as "Id.Version.nupkg" in the folder; pushing a version that is there
    /// already is refused unless the settings allow overriding.
    /// </summary>
    public class ServerPackageRepository : IServerPackageRepository
    {
        private readonly LocalPackageRepository _files;
        private readonly ISettingsProvider _settings;
        private readonly ILogger _logger;
        private readonly List<ServerPackage> _index;
        private readonly object _sync = new object();

        public ServerPackageRepository(string path, IHashProvider hashProvider, ISettingsProvider settingsProvider, ILogger logger)
        {
            Directory.CreateDirectory(path);
            Source = path;
            _files = new LocalPackageRepository(path);
            _settings = settingsProvider;
            _logger = logger;
            _index = _files.GetPackages().ToList().Select(p => new ServerPackage(p)).ToList();
            _logger?.Log(LogLevel.Info, "Read {0} packages from {1}", _index.Count, path);
        }

        public event EventHandler<PackageChangedEventArgs> PackageAdded;
        public event EventHandler<PackageChangedEventArgs> PackageRemoved;

        public string Source { get; }

        public PackageSaveModes PackageSaveMode
        {
            get => _files.PackageSaveMode;
            set => _files.PackageSaveMode = value;
        }

        public bool SupportsPrereleasePackages => true;

        /// <summary>
        /// The packages of the folder that the index holds (its own and those that other nodes
        /// announced).
        /// </summary>
        public IQueryable<IPackage> GetPackages()
        {
            List<ServerPackage> index;
            lock (_sync)
                index = _index.ToList();
            return _files.GetPackages().ToList()
                .Where(p => index.Any(s => string.Equals(s.Id, p.Id, StringComparison.OrdinalIgnoreCase) && s.Version == p.Version))
                .AsQueryable();
        }

        public void RemovePackage(IPackage package)
        {
            RemovePackage(new ServerPackage { Id = package.Id, Version = package.Version });
        }

        public void AddPackage(IPackage package)
        {
            var serverPackage = new ServerPackage(package);
            lock (_sync)
            {
                if (Find(package.Id, package.Version) != null)
                {
                    if (!_settings.GetBoolSetting("allowOverrideExistingPackageOnPush", false))
                        throw new InvalidOperationException($"Package {package.Id} {package.Version} already exists.");
                    _files.RemovePackage(package);
                    _index.Remove(Find(package.Id, package.Version));
                }
                _files.AddPackage(package);
                _index.Add(serverPackage);
            }
            _logger?.Log(LogLevel.Info, "Added {0} {1}", package.Id, package.Version);
            PackageAdded?.Invoke(this, new PackageChangedEventArgs(serverPackage));
        }

        public void RemovePackage(ServerPackage package)
        {
            ServerPackage existing;
            lock (_sync)
            {
                existing = Find(package.Id, package.Version);
                if (existing == null)
                    return;
                var file = _files.FindPackage(package.Id, package.Version);
                if (file != null)
                    _files.RemovePackage(file);
                _index.Remove(existing);
            }
            _logger?.Log(LogLevel.Info, "Removed {0} {1}", package.Id, package.Version);
            PackageRemoved?.Invoke(this, new PackageChangedEventArgs(existing));
        }

        public void AddPackageMetadata(ServerPackage package)
        {
            lock (_sync)
            {
                _index.Remove(Find(package.Id, package.Version));
                _index.Add(package);
            }
        }

        public void RemovePackageMetadata(string packageId, SemanticVersion version)
        {
            lock (_sync)
                _index.Remove(Find(packageId, version));
        }

        private ServerPackage Find(string id, SemanticVersion version)
        {
            return _index.FirstOrDefault(p => string.Equals(p.Id, id, StringComparison.OrdinalIgnoreCase) && p.Version == version);
        }
    }

    /// <summary>
    /// A push or delete is allowed when no key is required, or when the given key matches.
    /// </summary>
    public class ApiKeyPackageAuthenticationService
    {
        private readonly bool _requireApiKey;
        private readonly string _apiKey;

        public ApiKeyPackageAuthenticationService(bool requireApiKey, string apiKey)
        {
            _requireApiKey = requireApiKey;
            _apiKey = apiKey;
        }

        public bool IsAuthenticated(System.Security.Principal.IPrincipal user, string apiKey, string packageId)
        {
            return !_requireApiKey || string.Equals(apiKey, _apiKey, StringComparison.Ordinal);
        }
    }
}
